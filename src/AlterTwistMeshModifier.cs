using UnityEngine;

[AddComponentMenu("")]
public class AlterTwistMeshModifier : MonoBehaviour {

    public SplineTwistModifier meshModifier;

    // Update is called once per frame
    void Update () {
        // Twist offset grows by 0.1 per second and is never reset.
        meshModifier.twistOffset += 0.1f*Time.deltaTime;
	}
}
