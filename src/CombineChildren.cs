using UnityEngine;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {
	/// This option has a far longer preprocessing time at startup but leads to better runtime performance.
	public bool generateTriangleStrips = true;

    // Use this for initialization
    void Start() {
		MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
		// Maps world space into this object's space, so the combined meshes line up once they are
		// placed under this transform.
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		
		System.Collections.Hashtable materialToMesh = new System.Collections.Hashtable();
		
		for (int i=0;i<filters.Length;i++) 		{
			MeshFilter filter = filters[i];
			Renderer curRenderer = filters[i].renderer;
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
			instance.mesh = filter.sharedMesh;
			// Disabled renderers and filters without a mesh are skipped and left as they are.
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) 			{
				instance.transform = myTransform * filter.transform.localToWorldMatrix;
				
				Material[] materials = curRenderer.sharedMaterials;
				for (int m=0;m<materials.Length;m++) 				{
					// Materials beyond the mesh's submesh count reuse the last submesh. For
					// example, 3 materials on a 2-submesh mesh use submeshes 0, 1 and 1.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);

					
	                // The material asset is the key, so every piece sharing a material ends up in
	                // the same combined mesh.
	                System.Collections.ArrayList objects = (System.Collections.ArrayList)materialToMesh[materials[m]];
					if (objects != null) 					{
						objects.Add(instance);
					}
	                else 					{
						objects = new System.Collections.ArrayList ();
						objects.Add(instance);
						materialToMesh.Add (materials[m], objects);
					}					
				}
				
				// Hides the source renderer so the piece isn't drawn twice alongside the combined
				// mesh.
				curRenderer.enabled = false;
			}
		}
		
		foreach (System.Collections.DictionaryEntry de in materialToMesh) 		{
			System.Collections.ArrayList elements = (System.Collections.ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));

			// We have a maximum of one material, so just attach the mesh to our own game object
			if (materialToMesh.Count == 1)
			{
				// Make sure we have a mesh filter & renderer
				if (GetComponent(typeof(MeshFilter)) == null)
					gameObject.AddComponent(typeof(MeshFilter));
				
				if (!GetComponent("MeshRenderer"))
					gameObject.AddComponent("MeshRenderer");

				MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
				renderer.material = (Material)de.Key;
				renderer.enabled = true;
			}
			// We have multiple materials to take care of, build one mesh / gameobject for each material
			// and parent it to this object
			else 
			{					
				GameObject go = new GameObject("Combined mesh");
				// Identity local transform, because the instance transforms are already relative
				// to this object.
				go.transform.parent = transform;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				go.AddComponent("MeshRenderer");
				go.renderer.material = (Material)de.Key;
				MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
			}
		}
		
		
	}
}
