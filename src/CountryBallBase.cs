/*
 * Manages how a ball character looks. Init gives the ball its own copy of the renderer's first
 * shared material, finds the named child joints and records their local pose. setCountry,
 * setObject and removeObject only store the country, a decoration and a tool, and then call
 * updateDisplay. updateDisplay rebuilds the whole look from that stored state: it destroys the
 * models and face materials it spawned last time, spawns each addition model under its joint, and
 * sets a new material array with the flag material first and any face overlays after it. resetPose
 * puts the recorded joint poses and the default face back.
 */
using UnityEngine;
using System.Collections.Generic;

[SelectionBase]
public class CountryBallBase : MonoBehaviour {
	/// <summary>
	/// One entry for a weighted random pick: subclasses keep only the entries with the highest
	/// permission and then choose among them by weight.
	/// </summary>
	public class RandomChoice
	{
		public string name;
		public float permission;
		public float weight;
		public object data;
	}
	
	/// <summary>
	/// Tells updateDisplay which joint an addition attaches to; None or any value without a case
	/// means the addition is skipped.
	/// </summary>
	public enum Joint
	{
		HandRight = 0,
		HandLeft,
		Bottom,
		Center,
		Top,
		Left,
		Right,
		Front,
		Back,
		None
	}
	
	protected Transform jointBottom;
	protected Transform jointCenter;
	protected Transform jointTop;
	protected Transform jointLeft;
	protected Transform jointRight;
	protected Transform jointFront;
	protected Transform jointBack;
	protected Transform jointHandLeft;
	protected Transform jointHandRight;
	
	public class TransformData
	{
		public Vector3 position;
		public Vector3 scale;
		public Quaternion rotation;
	}
	/// <summary>
	/// Local pose of each named joint as it was at init; resetPose copies these values back.
	/// </summary>
	protected Dictionary<Transform, TransformData> transformList = new Dictionary<Transform, TransformData>();
	
	public SkinnedMeshRenderer renderer;

	protected Material flagMaterial;
	protected Material facialMaterial;
	
	protected Texture defaultFace;

	protected CountryData data;
	/// <summary>
	/// Models spawned by the last updateDisplay; the next call destroys and clears them before
	/// spawning new ones.
	/// </summary>
	protected List<GameObject> extras = new List<GameObject>();
	List<Material> faceMaterials = new List<Material>();
	
	protected ObjectData decoration;
	protected ObjectData toolInHand;
	
	/// <summary>
	/// Stops init from running twice, which matters because transformList.Add throws on a key that
	/// is already present.
	/// </summary>
	protected bool isInited = false;
	static Dictionary<string, int> equipmentCount;
	
	// Use this for initialization
	protected virtual void Awake () {
		init();
	}
	
	protected virtual void init()
	{
		if (isInited)
			return;
		isInited = true;

		Material[] sharedMaterials = renderer.sharedMaterials;
		
		// A per-instance clone, so later texture and face changes affect only this ball and not
		// every renderer using the asset.
		flagMaterial = Object.Instantiate(sharedMaterials[0]);
		if (flagMaterial.HasProperty("_FaceTex"))
		{
			defaultFace = flagMaterial.GetTexture("_FaceTex");
		}
		foreach (var item in GetComponentsInChildren<Transform>())
		{
			// GetComponentsInChildren also returns the root, so it is skipped here.
			if (item == transform)
				continue;
			
			bool isSpecial = true;
			// Joints are found by exact child name; if two children share a name, the later one
			// wins the field, but the poses of both are recorded.
			switch(item.name)
			{
				case "bottom":			jointBottom = item;			break;
				case "center":			jointCenter = item;			break;
				case "top":				jointTop = item;			break;
				case "left":			jointLeft = item;			break;
				case "right":			jointRight = item;			break;
				case "front":			jointFront = item;			break;
				case "back":			jointBack = item;			break;
				case "virtualHandL":	jointHandLeft = item;		break;
				case "virtualHandR":	jointHandRight = item;		break;
				default: 				isSpecial = false; 			break;
			}
			if (isSpecial) 
			{
				transformList.Add(item, new TransformData() {
					position = item.localPosition,
					scale = item.localScale,
					rotation = item.localRotation
				});
			}
		}
	}
	
	public virtual void resetPose()
	{
		foreach (var item in transformList)
		{
			item.Key.localPosition = item.Value.position;
			item.Key.localScale = item.Value.scale;
			item.Key.localRotation = item.Value.rotation;
		}
		setFace();
	}
	
	public void setCountry(CountryData data)
	{
		this.data = data;
		// Before init has run, the country is stored but nothing is displayed.
		if (flagMaterial == null)
			return;
		flagMaterial.mainTexture = data.getTexture();
		if (data.bodyMesh)
		{
			renderer.sharedMesh = data.bodyMesh;
		}
		if (data.highChanceEquips != null && data.highChanceEquips.Length > 0)
		{
			// set random in high-chance equips.
			if (Random.value < 0.3f)
			{
				// Happens with a 30% chance; the integer Range excludes its upper bound, so every
				// element can be picked; this path ends up calling updateDisplay twice.
				setObject(data.highChanceEquips[Random.Range(0, data.highChanceEquips.Length)]);
			}
		}
		
		// Micronations are drawn at 0.6 scale.
		transform.localScale = Vector3.one * (data.micronation ? 0.6f : 1);
		
		updateDisplay();
	}
	
	public CountryData getCountry()
	{
		return data;
	}
	
	public virtual void setObject(ObjectData data)
	{
		// A Full item replaces the decoration and drops the tool; equipping a Decoration or Tool
		// while a Full item is worn drops the Full one, e.g. Full worn then a Tool set leaves
		// decoration null and the tool in hand.
		if (data.objectType == ObjectData.ObjectType.Full)
		{
			decoration = data;
			toolInHand = null;
		}
		else if (decoration && decoration.objectType == ObjectData.ObjectType.Full)
		{
			decoration = null;
		}
		
		if (data.objectType == ObjectData.ObjectType.Decoration)
			decoration = data;
		else if (data.objectType == ObjectData.ObjectType.Tool)
			toolInHand = data;
		
		updateDisplay();
	}
	
	public virtual void removeObject()
	{
		decoration = null;
		toolInHand = null;
		
		updateDisplay();
	}
	public virtual void removeObject(ObjectData.ObjectType objectType)
	{
		// Any worn Full item is removed whatever type is asked for.
		if (decoration && decoration.objectType == ObjectData.ObjectType.Full)
		{
			decoration = null;
		}
		
		if (objectType == ObjectData.ObjectType.Decoration)
			decoration = null;
		if (objectType == ObjectData.ObjectType.Tool)
			toolInHand = null;
		
		updateDisplay();
	}
	
	public virtual void updateDisplay()
	{
		foreach (var item in extras)
		{
			item.transform.parent = null;
			Destroy(item);
		}
		extras.Clear();
		// So are the face overlay materials made for them.
		foreach (var item in faceMaterials)
			Destroy(item);
		faceMaterials.Clear();
		
		List<Material> newMats = new List<Material>();
		newMats.Add(flagMaterial);
		
		bool defaultFace = true;	// if equipment has face addition, don't use original face.
		ObjectData[] allEquips;
		// A decoration hides the country's mustEquip; mustEquip is only drawn when no decoration
		// is set.
		if (decoration)
		{
			allEquips = new ObjectData[2] {decoration, toolInHand};
		}
		else
		{
			allEquips = new ObjectData[2] {(data ? data.mustEquip : null), toolInHand};
		}
		
		foreach (var objectData in allEquips)
		{
			if (objectData == null)
				continue;
			
			
			if (objectData.additionalTexture)
			{
				// Each overlay gets its own clone, added as an extra material slot and tracked so
				// the next rebuild destroys it.
				Material additionalTextureMaterial = Object.Instantiate(Resources.Load<Material>("Material/FaceAddition"));
				additionalTextureMaterial.mainTexture = objectData.additionalTexture;
				newMats.Add(additionalTextureMaterial);
				faceMaterials.Add(additionalTextureMaterial);
				defaultFace = false;
			}
			foreach (var addition in objectData.additions)
			{
				Transform joint = null;
				switch(addition.joint)
				{
					case Joint.HandRight: 		joint = jointHandRight;		break;
					case Joint.HandLeft: 		joint = jointHandLeft;		break;
					case Joint.Bottom: 			joint = jointBottom;		break;
					case Joint.Center: 			joint = jointCenter;		break;
					case Joint.Top: 			joint = jointTop;			break;
					case Joint.Left: 			joint = jointLeft;			break;
					case Joint.Right: 			joint = jointRight;			break;
					case Joint.Front: 			joint = jointFront;			break;
					case Joint.Back: 			joint = jointBack;			break;
				}
				// Additions whose joint was not found at init, or that have no matching case, are
				// skipped.
				if (joint)
				{
					GameObject gObj = Object.Instantiate(addition.model);
					gObj.transform.parent = joint;
					gObj.transform.localPosition = addition.position;
					gObj.transform.localEulerAngles = addition.rotation;
					// The model keeps its prefab scale, which is now relative to the joint.
					gObj.transform.localScale = addition.model.transform.localScale;
					extras.Add(gObj);
				}
			}
		}
		
		// Covers a decoration that has no overlay of its own, e.g. such a decoration plus a
		// mustEquip with a texture: the loop never saw mustEquip and defaultFace stayed true, so
		// its overlay is added here.
		if (defaultFace && data && data.mustEquip && data.mustEquip.additionalTexture)
		{
			Material material = Object.Instantiate(Resources.Load<Material>("Material/FaceAddition"));
			material.mainTexture = data.mustEquip.additionalTexture;
			newMats.Add(material);
			faceMaterials.Add(material);
		}
		
		// Replaces the whole array, so slot 0 is always the flag material.
		renderer.sharedMaterials = newMats.ToArray();
	}
	
	public Material getFlagMaterial()
	{
		return flagMaterial;
	}

	public virtual void setFace(Texture texture = null)
	{
		// With no texture, the face captured from the material at init is shown again.
		if (texture == null)
			texture = defaultFace;
		flagMaterial.SetTexture("_FaceTex", texture);
	}
}
