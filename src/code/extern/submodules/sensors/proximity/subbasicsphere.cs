/*
 * Lets a physical part attach to a parent body by hooking its own callbacks into the msubsystem
 * `mbs`. spawned accepts the part only under a parent that has a Rigidbody, then runs coldstart,
 * which gives the MeshCollider the object's mesh. play welds the part to the parent through the
 * FixedJoint and zeroes its motion, and stop releases the joint. Start walks up to the topmost
 * ancestor, binds every entry of `props` to this object and passes the saved-component list to a
 * landsdef.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class subbasicsphere : MonoBehaviour
{
	public Color32 color;
	public msubsystem mbs;
	public GameObject root;


	///////
	///for external
	//////
	props.prop[] props = new props.prop[7]
	{
		new props.prop  { type = typeof(misubdevice), propertyname="subdevicename", name_fr = "Nom", name_en = "Name", prefabindex = 3, special = 0, linkedpropindex = -1 },
		new props.prop  { type = typeof(msubsystem), propertyname="visibility", name_fr = "Visible", name_en = "Visible", prefabindex = 2, special = 0, linkedpropindex = 0 },
		new props.prop { type = typeof(Transform), propertyname = "localPosition", name_fr = "Position (m)", name_en = "Position (m)", prefabindex = 0, special = 0, linkedpropindex =-1 },
		new props.prop { type = typeof(Transform), propertyname = "localRotation", name_fr = "Rotation (degrés)", name_en = "Rotation (degrees)", prefabindex = 0, special = 0, linkedpropindex = -1, },
		new props.prop { type = typeof(Transform), propertyname = "localScale", name_fr = "Echelle", name_en = "Scale", prefabindex = 0, special = 1, linkedpropindex = 3, },
		new props.prop { type = typeof(Transform), propertyname = "localScale", name_fr = "Dimension (m)", name_en = "Size (m)", prefabindex = 0, special = 3, linkedpropindex = 2 },
		new props.prop { type = typeof(Rigidbody), propertyname = "mass", name_fr = "Masse (kg)", name_en = "Mass (kg)", prefabindex = 1, special = 0, linkedpropindex = -1},

	};
	/// <summary>
	/// Start hands these types to a landsdef on the same object, if there is one.
	/// </summary>
	private static Type[] componentstobesaved = new Type[]{
		typeof(midevice),
		typeof(misubdevice),
		typeof(msubsystem),
		typeof(Transform),
		typeof(Rigidbody),
		typeof(FixedJoint),
		typeof(MeshFilter),
		typeof(MeshCollider) };


	props.prop[] getprops() { return props; }

	void coldstart()
	{
		MeshFilter MF = GetComponent<MeshFilter>();
		MeshCollider MC = GetComponent<MeshCollider>();
		if (MF && MC)
		{
			// The collider is given the same mesh the MeshFilter renders, so collisions match the
			// visible shape.
			MC.sharedMesh = MF.mesh;
		}
	}

	int spawned(out string error)
	{
		// On failure it returns -1 with a translated message and skips coldstart; on success it
		// runs coldstart and returns 0 with an empty error.
		if (transform.parent == null || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
		{
			error = language.gettranslation("Cet objet doit avoir un objet parent");
			return -1;
		}

		coldstart();
		error = "";
		return 0;
	}

	void play()
	{
		FixedJoint FJ = GetComponent<FixedJoint>();
		if (FJ)
		{
			// The joint is attached to the parent's Rigidbody, the same body spawned requires
			// before it accepts the part.
			FJ.connectedBody = transform.parent.gameObject.GetComponent<Rigidbody>();
		}
		Rigidbody RB = GetComponent<Rigidbody>();
		if (RB)
		{
			// Both velocities are zeroed so the body starts from rest when play begins.
			RB.velocity = new Vector3(0, 0, 0);
			RB.angularVelocity = new Vector3(0, 0, 0);
		}

	}
	void stop()
	{
		FixedJoint FJ = GetComponent<FixedJoint>();
		if (FJ)
		{
			// Clearing connectedBody releases the part from its parent when the run stops.
			FJ.connectedBody = null;
		}
	}

	void Start()
	{
		landsdef _landsdef = GetComponent<landsdef>();
		if (_landsdef)
		{
			_landsdef.componentstobesaved = componentstobesaved;
		}
		root = gameObject;
		// Walks parent links until it reaches the topmost ancestor; with no parent, `root` stays
		// this object.
		while (root.transform.parent != null)
		{
			root = root.transform.parent.gameObject;
		}

		for (int i = 0; i < props.Length; i++)
		{
			props[i].go = gameObject;
		}
		// The callbacks are registered only when `mbs` is assigned.
		if (mbs)
		{
			mbs._externspawned += spawned;
			mbs._externcoldstart += coldstart;
			mbs._externgetprops += getprops;
			mbs._externplay += play;
			mbs._externstop += stop;
		}
	}

	void Update()
	{
	}

}
