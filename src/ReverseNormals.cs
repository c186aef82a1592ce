/*
 * Turns the mesh inside out on Start by negating every normal and reversing the winding of every
 * triangle in each submesh, then assigns the result to the MeshCollider. Reading MeshFilter.mesh
 * gives this renderer its own mesh instance.
 */
using UnityEngine;
[RequireComponent(typeof(MeshFilter))]
public class ReverseNormals : MonoBehaviour 
{
	void Start () 
	{
		MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
		if(filter != null)
		{
			Mesh mesh =filter.mesh;
			Vector3[] normals = mesh.normals;
			for (int i=0;i<normals.Length;i++)
			{
				normals[i] = -normals[i];
			}
			//反転したらMeshにNormalデータを入れましょう
			mesh.normals =normals;
			int triangleCount = mesh.subMeshCount;
			for(int i = 0; i < triangleCount; i++)
			{
				//ポリゴンの順番の時計回りと反時計回りを反転しましょう
				int[] tris = mesh.GetTriangles(i);
				for (int u=0;u<tris.Length; u+=3)
				{
					// Swapping the first two indices turns triangle (a, b, c) into (b, a, c),
					// which flips its facing.
					int temp = tris[u];
					tris[u]=tris[u + 1];
					tris[u+1]=temp;
				}
				mesh.SetTriangles(tris,i);
			}
		}
		
		GetComponent<MeshCollider>().sharedMesh = filter.mesh;
	}
}
