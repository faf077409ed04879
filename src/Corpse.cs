/*
 * Scatters a random pile of remains when it spawns. After a randomised lifespan, it removes itself
 * once it is on the far side of the origin-centred planet as seen from the camera. The three
 * source objects act as templates and are always hidden first. A full skeleton is shown in one of
 * three cases, a skull in another, and loose bones in the rest.
 */
using UnityEngine;

public class Corpse : MonoBehaviour
{
    public GameObject boneSource;
    public GameObject skullSource;
    public GameObject skeletonSource;
    
    public float radius = 4f;
    public float lifespan = 15f;
    private float timer;
    public GameObject appearVFX;
    // Use this for initialization
    void Start()
    {
        boneSource.SetActive(false);
        skullSource.SetActive(false);
        skeletonSource.SetActive(false);
        // Number of loose bone copies. Integer Random.Range excludes the upper bound, so a
        // skeleton gets 0, a skull 0 or 1, and the bones-only case 1 or 2.
        var random = 0;
        var option = Random.Range(0, 3);
        if (option == 0) {
            skeletonSource.SetActive(true);
            skeletonSource.transform.localRotation = Random.rotation;
        } else if(option == 1) {
            random = Random.Range(0, 2);
            skullSource.SetActive(true);
            skullSource.transform.localEulerAngles = new Vector3(0, Random.Range(0f, 360f), 0);
        } else {
            random = Random.Range(1, 3);
        }
        for (var i = 0; i < random; i++) {
            var bone = Object.Instantiate(boneSource);
            bone.SetActive(true);
            bone.transform.parent = transform;
            var randWalk = Random.insideUnitCircle;
            // Copies land within a disc of the given radius on the local XZ plane around the
            // template's position.
            bone.transform.localPosition = boneSource.transform.localPosition + new Vector3(randWalk.x, 0, randWalk.y) * radius;
            bone.transform.localEulerAngles = new Vector3(0, Random.Range(0f, 360f), 0);
        }
        // With lifespan 15, the corpse lasts between 15 and 22.5 s.
        timer = lifespan * Random.Range(1, 1.5f);
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
        if (timer < 0) {
            var pos = Camera.main.transform.InverseTransformPoint(transform.position);
            var origin = Camera.main.transform.InverseTransformPoint(Vector3.zero);
            // The depths are along the camera's forward axis. The corpse is removed only once it
            // is more than 0.32 × EarthRadius farther than the origin, so it stays while it faces
            // the camera.
            if (pos.z - origin.z > MainData.EarthRadius * 0.32f) {
                Destroy(gameObject);
            }
        }
    }
    /// <summary>
    /// Draws the scatter radius as a 12-segment circle.
    /// </summary>
    private void OnDrawGizmos() {
        for (int i = 0; i < 12; i++) {
            var point1 = transform.TransformPoint(Quaternion.Euler(0, i / 12f * 360, 0) * new Vector3(0, 0, radius));
            var point2 = transform.TransformPoint(Quaternion.Euler(0, (i + 1) / 12f * 360, 0) * new Vector3(0, 0, radius));
            Gizmos.DrawLine(point1, point2);
        }
    }
}
