/*
 * Static helpers that rewrite mesh data in place. normalize bakes an object's transform into a
 * copy of its mesh, resetting the object's local transform so it stays where it was. merge
 * recursively appends the materials and mesh data of an object and all its descendants onto a
 * given target renderer and filter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class meshutils : MonoBehaviour
{
	public static void normalize(GameObject o,bool editmode=false) {
	    var F = o.GetComponent<MeshFilter>();

	    GameObject parent=null;
	    if(o.transform.parent)
	    parent=o.transform.parent.gameObject;
	    
		// Detaching keeps the world pose, so the matrix read below is the object's world matrix;
		// the parent is restored at the end.
		o.transform.SetParent(null);
		
		var prev=new Vector3(o.transform.position.x,o.transform.position.y,o.transform.position.z);
		// With position at zero, only rotation and scale get baked, and the old position is put
		// back afterwards; in edit mode the translation is baked too and not restored.
		if(!editmode)
		o.transform.position=new Vector3(0,0,0);
		var m=o.transform.localToWorldMatrix;
		var ch=new List<GameObject>();
		for(int i=0;i<o.transform.childCount;++i) {
		ch.Add(o.transform.GetChild(i).gameObject);
		}
		// Children are detached so that resetting this transform does not move them, then
		// reattached with their world pose kept.
		for(int i=0;i<ch.Count;++i)
		ch[i].transform.SetParent(null);

		if(F) {
			// The mesh is copied so the vertex rewrite does not alter a mesh shared with other
			// objects.
			var M = Instantiate(editmode?F.sharedMesh:F.mesh);
			{
				var n = M.vertices.Length;
				var verts = new Vector3[n];
				for(int i=0;i<n;++i) {
					verts[i]=m.MultiplyPoint(M.vertices[i]);
				}
				M.vertices=verts;
			}
			F.mesh=M;
			
			F.mesh.RecalculateBounds();
			F.mesh.RecalculateNormals();
			F.sharedMesh.RecalculateTangents();      

		        var OC=o.GetComponent<MeshCollider>();
			if(OC) {
			OC.sharedMesh=M;
		        }

			o.transform.localPosition=new Vector3(0,0,0);
			o.transform.localRotation=new Quaternion(0,0,0,0);
			o.transform.localScale=new Vector3(1,1,1);
		}
		for(int i=0;i<ch.Count;++i)
		ch[i].transform.SetParent(o.transform);
		if(!editmode)
		o.transform.position=new Vector3(prev.x,prev.y,prev.z);
		if(parent!=null)
		o.transform.SetParent(parent.transform);
	}

      public static void merge(GameObject o,MeshRenderer R,MeshFilter F) {
      		int n=o.transform.childCount;

      		var r=o.GetComponent<MeshRenderer>();
      		var f=o.GetComponent<MeshFilter>();

      		if(r) {
      			var mm=new Material[R.materials.Length+r.materials.Length];

      			for(int i=0;i<R.materials.Length;++i) {
      				mm[i]=R.materials[i];
      				}

      			for(int i=0;i<r.materials.Length;++i) {
      				mm[R.materials.Length+i]=r.materials[i];
      				// An 8x8 main texture is treated as a flat colour: its pixel (0,0) becomes the
      				// material colour.
      				mm[R.materials.Length+i].shader=Shader.Find("Standard"); 

				var m=mm[R.materials.Length+i].GetTexture("_MainTex");
				if(m) {
					var W=m.width;
					var H=m.height;
					if(W==8 && H==8) {
						mm[R.materials.Length+i].color=((Texture2D)m).GetPixel(0,0);
						}
				}
      			}

      			R.materials=mm;
      		}

      		if(f && f.mesh) {
	      		int v0=F.mesh.vertices.Length;
      		
	      		var vv=new Vector3[F.mesh.vertices.Length+f.mesh.vertices.Length];
	      		Array.Copy(F.mesh.vertices,vv,F.mesh.vertices.Length);
	      		Array.Copy(f.mesh.vertices,0,vv,F.mesh.vertices.Length,f.mesh.vertices.Length);
	      		F.mesh.vertices=vv;
	      		
	      		var nn=new Vector3[v0+f.mesh.normals.Length];
	      		Array.Copy(F.mesh.normals,nn,v0);
	      		Array.Copy(f.mesh.normals,0,nn,v0,f.mesh.normals.Length);
	      		F.mesh.normals=nn;

	      		var uvs=new Vector2[v0+f.mesh.uv.Length];
	      		Array.Copy(F.mesh.uv,uvs,v0);
	      		Array.Copy(f.mesh.uv,0,uvs,v0,f.mesh.uv.Length);
	      		F.mesh.uv=uvs;

	      		int s0=F.mesh.subMeshCount;

			F.mesh.subMeshCount+=f.mesh.subMeshCount;

	      		for(int i=0;i<f.mesh.subMeshCount;++i) {
				var tt=f.mesh.GetTriangles(i);
				// The last argument offsets indices: if F already had 100 vertices and 2
				// submeshes, f's submesh 0 becomes submesh 2 with each index shifted by 100.
				F.mesh.SetTriangles(tt,s0+i,true,v0);
	      		}

		}
      		for(int i=0;i<n;++i)
      			merge(o.transform.GetChild(i).gameObject,R,F);
      }

	// Start is called before the first frame update
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
