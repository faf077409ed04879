using UnityEngine;

public class SimpleRotate : MonoBehaviour {
    public Vector3 rotation;

    // Update is called once per frame
    void Update() {
        // rotation is in degrees per second on each local axis.
        transform.localEulerAngles += rotation * Time.deltaTime;
    }
}
