/*
 * On start, replaces each material slot of this renderer that holds replaceMaterial with the flag
 * material of the nearest parent country ball, and does nothing when there is no such parent.
 */
using UnityEngine;

public class GetCountryMaterial : MonoBehaviour
{
	public Material replaceMaterial;

	void Start ()
	{
	
		CountryBallBase ballBase = GetComponentInParent<CountryBallBase> ();

		if (ballBase == null) {
		
			return;
		}

		Material flagMat = ballBase.getFlagMaterial ();

		Renderer renderer = GetComponent<Renderer> ();

		Material[] materials = renderer.sharedMaterials;

		for (int i=0; i<materials.Length; i++) {
		
			if (materials [i] == replaceMaterial) {
			
				materials [i] = flagMat;
			}
		}

		renderer.sharedMaterials = materials;
	}

}
