/*
 * Asset describing a decoration or equipment item: model additions, each attached to a joint with
 * its own position and rotation, plus a texture and a ballOnly flag that SelfInit uses to filter
 * lists.
 */
using System;
using UnityEngine;

public class ObjectData : ScriptableObject {

    public ObjectType objectType = ObjectType.None;

    public enum ObjectType {
        None,

        Decoration,
        Tool,
        Full,
    }

    public enum Status {
        Disable,
        Enable,
        EnableInDefault,
    }

    public Addition[] additions;

    public Texture2D additionalTexture;

    public bool ballOnly;

    [Serializable]
    public class Addition {
        
        public GameObject model;

        public CountryBallBase.Joint joint;

        public bool hidden;

        public Vector3 position;

        public Vector3 rotation;
    }
}
