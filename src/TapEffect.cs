/*
 * Over lifespan seconds, the texture offset follows curve and the scale grows from half to one and
 * a half times the starting scale; the object then destroys itself.
 */
using UnityEngine;

public class TapEffect : MonoBehaviour {
	private float timer;

	public float lifespan = 1;
	public AnimationCurve curve = new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
	private Material material;
	private Vector3 oriScale;

	void Start(){
		material = GetComponent<Renderer>().material;
		oriScale = transform.localScale;
	}

	void Update () {
		timer += Time.deltaTime;

		material.SetTextureOffset("_MainTex",new Vector2(1,-0.5f+ curve.Evaluate(timer/lifespan)));
		transform.localScale = oriScale*(0.5f+timer/lifespan);

		if(timer>lifespan){
			Destroy(gameObject);
		}
	}
}
