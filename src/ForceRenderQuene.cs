/*
 * At Start, sets every non-null material of this renderer to the chosen render queue, then
 * destroys this component, so it runs only once.
 */
using UnityEngine;

public class ForceRenderQuene : MonoBehaviour
{
	public int renderQueue = 100;

	// Use this for initialization
	void Start ()
	{
		foreach (Material m in GetComponent<Renderer>().materials) {
			if (m != null) {
				m.renderQueue = renderQueue;
			}
		}
		Destroy (this);
	
	}
	
}
