/*
 * Merges the meshes of every enabled child renderer into one mesh per material, then removes the
 * source objects; this object's own renderer, if it is one of them, is turned off instead. Each
 * mesh is baked with its transform relative to this object, grouped under
 * each of its shared materials, and handed to MeshCombineUtility.Combine. When only one material
 * is found, the result goes on this object's own MeshFilter and renderer. When there are several,
 * each material gets a new child named Combined mesh. Clear removes only those named children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {
	/// This option has a far longer preprocessing time at startup but leads to better runtime performance.
	public bool generateTriangleStrips = true;
	
	// Use this for initialization
	public void Start() {
		Component[] filters  = GetComponentsInChildren(typeof(MeshFilter));
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		Dictionary<Material, ArrayList> materialToMesh = new Dictionary<Material, ArrayList>();
		List<GameObject> gos = new List<GameObject>();
		
		for (int i = 0; i < filters.Length; i++) {
			MeshFilter filter = (MeshFilter)filters[i];
			
			Renderer curRenderer = filters[i].GetComponent<Renderer>();
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
			instance.mesh = filter.sharedMesh;
			
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {
				// World-to-local times the child's local-to-world gives the child's placement
				// relative to this object, so the combined mesh lines up when it is drawn under
				// this transform.
				instance.transform = myTransform * filter.transform.localToWorldMatrix;
			

				Material[] materials = curRenderer.sharedMaterials;
				for (int m = 0; m < materials.Length; m++) {
					// Materials beyond the mesh's submesh count reuse its last submesh; for
					// example, three materials on a two-submesh mesh map to submeshes 0, 1 and 1.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);
					if(null == materials[m])
						continue;
					if (materialToMesh.ContainsKey(materials[m])) {
						materialToMesh[materials[m]].Add(instance);
					} else {
						ArrayList meshes = new ArrayList();
						meshes.Add(instance);
						materialToMesh.Add(materials[m], meshes);
					}
				}

				if (curRenderer.gameObject == gameObject)
					curRenderer.enabled = false;
				else
					gos.Add(curRenderer.gameObject);
			}
		}
		foreach(GameObject go in gos)
		{
			// DestroyImmediate removes each object within this call rather than at the end of the
			// frame.
			DestroyImmediate(go);
		}
		gos.Clear();
		
		foreach (KeyValuePair<Material, ArrayList> de in materialToMesh) {
			ArrayList elements = de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
			
			if(materialToMesh.Count == 1)
			{
				// We have no other meshes to combine so we don't need to create a new game object to receive the children meshes.
				if (GetComponent(typeof(MeshFilter)) == null)
					gameObject.AddComponent(typeof(MeshFilter));
				if (!GetComponent("MeshRenderer"))
					gameObject.AddComponent<MeshRenderer>();

				MeshFilter meshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
				meshFilter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
				GetComponent<Renderer>().material = de.Key;
				GetComponent<Renderer>().enabled = true;
			}
			else
			{
				// We have other meshes to combine so we create a game object to receive the children meshes.
				GameObject go = new GameObject("Combined mesh");
				go.transform.parent = transform;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				go.AddComponent<MeshRenderer>();
				go.GetComponent<Renderer>().material = de.Key;
				MeshFilter meshFilter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
				meshFilter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
			}
			
		
		}
		
	}

	public void Clear()
	{
		Transform tf = gameObject.transform;
		Transform cur = null ;

		// Find returns the first match each time; the immediate destroy takes it out of the
		// hierarchy, so the next Find reaches the following one until none remain.
		while ((cur = tf.Find("Combined mesh")) != null)
		{
			DestroyImmediate(cur.gameObject);
		}

	}
}
