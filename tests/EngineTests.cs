// Engine behaviours the game leans on that a fault would break silently (issue 2).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EngineTests {
    public class Holder : MonoBehaviour {
        [Serializable] public class Inner { public int n; }
        public int count = 1;
        [SerializeField] int hidden;
        int runtime;
        [NonSerialized] public int notSaved;
        public Inner inner = new Inner();
        public List<int> values = new List<int>();
        public Transform child;
        public Transform outside;
        public void set(int h, int r) { hidden = h; runtime = r; }
        public int get() => hidden * 10 + runtime;
    }

    public class Recorder : MonoBehaviour {
        public static List<string> log = new List<string>();
        void Awake() => log.Add("Awake");
        void OnEnable() => log.Add("OnEnable");
        IEnumerator Start() { log.Add("Start"); yield return new WaitForSeconds(0.1f); log.Add("after wait"); }
        void Update() => log.Add("Update");
        void LateUpdate() => log.Add("LateUpdate");
        void OnDisable() => log.Add("OnDisable");
        void OnDestroy() => log.Add("OnDestroy");
        public IEnumerator tick() { while (true) { log.Add("tick"); yield return null; } }
    }

    [Fact]
    public void InstantiateCopiesSerialisedStateAndRemapsReferences() {
        Engine.Reset();
        var other = new GameObject("other").transform;
        var root = new GameObject("root");
        var child = new GameObject("child").transform;
        child.SetParent(root.transform, false);
        var h = root.AddComponent<Holder>();
        h.count = 5; h.set(2, 3); h.notSaved = 9; h.inner.n = 4; h.values.Add(7);
        h.child = child; h.outside = other;

        var copy = Object.Instantiate(h);
        Assert.Equal(5, copy.count);
        Assert.Equal(20, copy.get());
        Assert.Equal(0, copy.notSaved);
        Assert.Equal(4, copy.inner.n);
        Assert.NotSame(h.inner, copy.inner);
        Assert.NotSame(h.values, copy.values);
        Assert.Equal(new[] { 7 }, copy.values);
        Assert.Same(copy.transform.GetChild(0), copy.child);
        Assert.Same(other, copy.outside);
    }

    [Fact]
    public void LifecycleRunsInUnitysOrderAndDestroyAtFrameEnd() {
        Engine.Reset();
        Recorder.log.Clear();
        var g = new GameObject("r");
        var r = g.AddComponent<Recorder>();
        Assert.Equal(new[] { "Awake", "OnEnable" }, Recorder.log);
        Engine.Frame(0.05f);
        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate" }, Recorder.log);
        Engine.Frame(0.05f);
        Engine.Frame(0.05f);
        Assert.Contains("after wait", Recorder.log);

        Recorder.log.Clear();
        Object.Destroy(g);
        Assert.True(g != null);
        Engine.Frame(0.05f);
        Assert.Equal(new[] { "Update", "LateUpdate", "OnDisable", "OnDestroy" }, Recorder.log);
        Assert.True(g == null);
        Assert.True(r == null);
    }

    [Fact]
    public void DeactivatingStopsCoroutines() {
        Engine.Reset();
        var r = new GameObject("r").AddComponent<Recorder>();
        r.StartCoroutine(r.tick());
        Engine.Frame();
        r.gameObject.SetActive(false);
        Recorder.log.Clear();
        Engine.Frame();
        r.gameObject.SetActive(true);
        Engine.Frame();
        Assert.DoesNotContain("tick", Recorder.log);
    }
}
