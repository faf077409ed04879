/*
 * Marks a hand in the scene view only: when selected, draws a radius-2 wire sphere and two lines
 * spanning 6.4 units along local z, one straight and one slanted from 2 units out, mirrored in x
 * by isRight.
 */
using UnityEngine;

public class VirtualHand : MonoBehaviour {

    public bool isRight;

    void OnDrawGizmosSelected() {
        Gizmos.DrawWireSphere(transform.position, 2);

        float x = 0.4f;
        float y = 3.2f;
        if (isRight) {
            Gizmos.DrawLine(transform.TransformPoint(new Vector3(x * 5, 0, - y)), transform.TransformPoint(new Vector3(0, 0,  y)));
            Gizmos.DrawLine(transform.TransformPoint(new Vector3(-x, 0, -y)), transform.TransformPoint(new Vector3(-x, 0, y)));
        } else {
            Gizmos.DrawLine(transform.TransformPoint(new Vector3(x, 0,  -y)), transform.TransformPoint(new Vector3(x, 0,  y)));
            Gizmos.DrawLine(transform.TransformPoint(new Vector3(-x * 5,  0, -y)), transform.TransformPoint(new Vector3(0, 0, y)));
        }
    }
}
