/*
 * Holds precomputed index tables for cutting a ragdoll's skinned mesh apart. These cover per-bone
 * triangles and vertices, separation vertices with their UVs, patch triangles, original bone
 * poses, and bone parent and joint links. The component has no behaviour of its own. The nested
 * classes exist because Unity's serializer does not store arrays of arrays, so each inner array is
 * wrapped in a serializable object.
 */
using UnityEngine;

///
/// Dismember Date for Ragdoll
///
public class DismemberDate : MonoBehaviour {
	public SkinnedMeshRenderer m_skinnedMeshRenderer;
	public Material m_material;
	public GameObject m_particleparent;
	public GameObject m_particlechild;
	public Transform m_fixer;
	public Vector3 m_fixerEuler;
	public OriginalIndexer[] m_rigidbodyConnections;    // Rigidbody between joints
	public OriginalIndexer[] m_boneTriangles;			// index by bone
	public OriginalIndexer[] m_boneTrianglesIndexes;	// Every triangle in bone
	public OriginalIndexer[] m_boneFullTrianglesIndexes;
	public OriginalIndexer[] m_boneVertices;			// index by bone
	public OriginalVertexIndexer[] m_boneVerticesFullIndex; // vertex index by vertexIndex[0]~[maxIndex]
	public OriginalIndexer[] m_boneSeparationVertices;
	public OriginalSeparationVerticesUV[] m_boneSeparationVerticesUV;
	public OriginalIndexer[] m_boneseparationPatchTriangleIndexes;
	public Vector3[] m_originalBonePositions =new Vector3[0];
	public Vector3[] m_originalBoneAngles = new Vector3[0];
	public System.Collections.Generic.List<Transform> m_boneIndexes;
	public int[] m_boneIndexesParents;
	public int[] m_boneIndexesCharacterJointConnect;
	public OriginalBoneRelationsIndexes[] m_boneRelationsIndexes;
	public Vector2[] m_boneSeparationSubMeshHelper;
	public int m_parallelCutCounter;
	public System.Collections.Generic.List<Transform> m_cutPartScache;
	
	public System.Collections.Generic.List<OriginalBoneChilds> m_boneChilds;
}


[System.Serializable]

public class OriginalIndexer {
	public int[] indexes;
	/// <summary>
	/// Starts with an empty array rather than null, so freshly built entries can be read without a
	/// null check.
	/// </summary>
	public OriginalIndexer() {
		indexes = new int[0];
	}
}

[System.Serializable]

public class OriginalVertexIndexer {
	public int[] verticesIndexes;
	public OriginalIndexer[] vertices;
	public OriginalVertexIndexer() {
		vertices = new OriginalIndexer[0];
	}
}

[System.Serializable]

public class OriginalBoneRelationsIndexes {
	// For cut Mesh function 
	// For Searching SubMesh index
	public OriginalIndexer parentSide;
	public OriginalIndexer childrenSide;
	/// <summary>
	/// Both sides are created up front, so parentSide.indexes and childrenSide.indexes are usable
	/// immediately.
	/// </summary>
	public OriginalBoneRelationsIndexes() {
		parentSide = new OriginalIndexer();
		childrenSide = new OriginalIndexer();
	}
}

[System.Serializable]

public class OriginalSeparationVerticesUV {
	public Vector2[] uvcoordInates;
	public OriginalSeparationVerticesUV() {
		uvcoordInates = new Vector2[0];
	}
}

[System.Serializable]

public class OriginalBoneChilds {
	public int index;
	public Transform[] childs;
	public OriginalBoneChilds() {
		// An index of -1 marks an entry whose bone has not been set; the counted constructor only
		// sizes childs and leaves every slot null.
		index = -1;
		childs = new Transform[0];
	}
	public OriginalBoneChilds(int count) {
		index = -1;
		childs = new Transform[count];
	}
}
