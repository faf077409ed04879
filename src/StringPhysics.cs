/*
 * Swings a chain of joints: each joint trails toward where it was last frame at its original
 * distance from its parent, then eases back toward its rest pose. Awake records the rest pose.
 * OnEnable raises firstFrame, so Update captures the current world pose before LateUpdate starts
 * simulating.
 */
using System.Collections.Generic;
using UnityEngine;

public class StringPhysics : MonoBehaviour {
    public Transform[] joints;
    public Dictionary<Transform, JointData> jointsData;
    private bool firstFrame;
    [Range(0, 5)]
    public float damping = 0.5f;

    void Awake() {
        jointsData = new Dictionary<Transform, JointData>();
        foreach (var joint in joints) {
            // Every joint needs a parent, since its rest distance is measured to it.
            jointsData.Add(joint, new JointData() {
                originalPosition = joint.localPosition,
                originalRotation = joint.localRotation,
                originalDistance = Vector3.Distance(joint.position, joint.parent.position)
            });
        }
    }

    void OnEnable() {
        firstFrame = true;
    }

    void Update() {
        if (firstFrame) {
            foreach (var pair in jointsData) {
                var joint = pair.Key;
                var data = pair.Value;
                data.lastPosition = joint.position;
                data.lastRotation = joint.rotation;
            }
            firstFrame = false;
        }
    }

    void LateUpdate() {
        if (!firstFrame) {
            // Frame-rate independent easing: after one second, a fraction 0.1^damping of the
            // offset remains. For damping 0.5 that is 0.316; at 60 fps lerp is about 0.019. With
            // damping 0 a joint never returns.
            var lerp = 1 - Mathf.Pow(Mathf.Pow(0.1f, damping), Time.deltaTime);
            foreach (var pair in jointsData) {
                var joint = pair.Key;
                var data = pair.Value;
                // Places the joint toward its last position at most originalDistance from the
                // parent; MoveTowards stops at the last position if that is nearer.
                joint.position = Vector3.MoveTowards(joint.parent.position, data.lastPosition, data.originalDistance);
                joint.localPosition = Vector3.Lerp(joint.localPosition, data.originalPosition, lerp);
                joint.rotation = Quaternion.Lerp(data.lastRotation, joint.parent.rotation * data.originalRotation, lerp);
                // JointData is a class, so these writes update the stored entry while the
                // dictionary is being enumerated.
                data.lastPosition = joint.position;
                data.lastRotation = joint.rotation;
            }
        }
    }

    public class JointData {
        public Vector3 originalPosition;
        public float originalDistance;
        public Quaternion originalRotation;
        public Vector3 lastPosition;
        public Quaternion lastRotation;
    }
}
