/*
 * Merges mesh instances into one mesh for CombineChildren. Each instance adds all of its mesh's
 * vertices, moved by its transform, with their uv and colours (zero and white where the mesh has
 * none), and the triangles of its subMeshIndex renumbered onto the merged vertices.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshCombineUtility {

	// A struct, so that one filled instance can be added once per material with another subMeshIndex.
	public struct MeshInstance {
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	// generateStrips only asks for a faster layout; the merged geometry is the same either way,
	// so the triangles are always listed plainly.
	public static Mesh Combine(MeshInstance[] combines, bool generateStrips) {
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<Color> colors = new List<Color>();
		List<int> triangles = new List<int>();

		foreach (MeshInstance combine in combines) {
			// The engine hands out a new copy of a mesh array on each read, so each is read once.
			Vector3[] meshVertices = combine.mesh.vertices;
			Vector2[] meshUv = combine.mesh.uv;
			Color[] meshColors = combine.mesh.colors;
			int offset = vertices.Count;
			for (int i = 0; i < meshVertices.Length; i++) {
				vertices.Add(combine.transform.MultiplyPoint(meshVertices[i]));
				uv.Add(i < meshUv.Length ? meshUv[i] : new Vector2());
				colors.Add(i < meshColors.Length ? meshColors[i] : Color.white);
			}
			foreach (int index in combine.mesh.GetTriangles(combine.subMeshIndex))
				triangles.Add(index + offset);
		}

		Mesh combined = new Mesh();
		combined.vertices = vertices.ToArray();
		combined.uv = uv.ToArray();
		combined.colors = colors.ToArray();
		combined.triangles = triangles.ToArray();
		return combined;
	}
}
