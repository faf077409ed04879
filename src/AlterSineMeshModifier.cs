/*
 * Each frame scrolls the sine modifier's offset by two units per second and pulses its multiplier
 * between 0.5 and 1.0625.
 */
using UnityEngine;

[AddComponentMenu("")]
public class AlterSineMeshModifier : MonoBehaviour {
    public SplineSineScaleModifier meshModifier;
	
	// Update is called once per frame
	void Update () {
        meshModifier.offset += 2 * Time.deltaTime;
        meshModifier.sinMultiplicator = Mathf.Sin(Time.time)*0.75f;
        meshModifier.sinMultiplicator = meshModifier.sinMultiplicator * meshModifier.sinMultiplicator + 0.5f;
    }
}
