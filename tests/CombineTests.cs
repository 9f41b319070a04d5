// CombineChildren: the children's meshes merged into one mesh per material after Start.
using System.Linq;
using UnityEngine;
using Xunit;

public class CombineTests {
    static readonly Object Prefab = Resources.Load("Prefabs/Course/play001");

    /// <summary>
    /// Places a copy of the play001 prefab at the given point, turned 90 degrees about y, then
    /// parents it under parent.
    /// </summary>
    static GameObject Piece(Transform parent, Vector3 at) {
        GameObject o = (GameObject)Object.Instantiate(Prefab, at, Quaternion.Euler(0, 90, 0));
        o.transform.parent = parent;
        return o;
    }

    [Fact]
    public void OneMaterialGoesIntoTheParentsOwnMesh() {
        Host.Clear();
        Transform parent = new GameObject("Course").transform;
        parent.position = new Vector3(100, 0, 0);
        GameObject a = Piece(parent, new Vector3(100, 0, 0)), b = Piece(parent, new Vector3(100, 0, 10));
        // off has its renderer disabled and empty has no mesh, so only a and b feed the merge, and
        // empty keeps its own renderer on.
        GameObject off = Piece(parent, Vector3.zero), empty = Piece(parent, Vector3.zero);
        off.renderer.enabled = false;
        empty.GetComponent<MeshFilter>().sharedMesh = null;
        parent.gameObject.AddComponent<MeshRenderer>().enabled = false;
        parent.gameObject.AddComponent<CombineChildren>();
        Host.Frame();
        Assert.False(a.renderer.enabled || b.renderer.enabled || off.renderer.enabled);
        Assert.True(empty.renderer.enabled);
        Mesh box = b.GetComponent<MeshFilter>().sharedMesh, mesh = parent.GetComponent<MeshFilter>().sharedMesh;
        // Eight vertices come from each of a and b, stored relative to the parent's position, so
        // b's vertex 1 lands at 8 + 1 = 9, after a's eight.
        Assert.Equal(16, mesh.vertices.Length);
        Assert.True(mesh.vertices[9] == b.transform.TransformPoint(box.vertices[1]) - parent.position);
        // b's first triangle index, shifted by a's eight vertices, is expected at position 36,
        // right after a's own index list.
        Assert.Equal(box.GetTriangles(0)[0] + 8, mesh.GetTriangles(0)[36]);
        Assert.Same(a.renderer.sharedMaterials[0], parent.GetComponent<Renderer>().sharedMaterials.Single());
        Assert.True(parent.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void SeveralMaterialsMakeOneCombinedChildEach() {
        Host.Clear();
        Transform parent = new GameObject("Course").transform;
        GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Quad), p = Piece(parent, Vector3.zero);
        quad.transform.parent = parent;
        Mesh two = new Mesh();
        two.vertices = quad.GetComponent<MeshFilter>().sharedMesh.vertices;
        two.SetTriangles(new[] { 0, 1, 2 }, 0);
        // p's mesh gets two submeshes but three materials below, so the third material has no
        // submesh of its own.
        two.SetTriangles(new[] { 1, 0, 3 }, 1);
        p.GetComponent<MeshFilter>().sharedMesh = two;
        Material play = p.renderer.sharedMaterials[0], diffuse = quad.renderer.sharedMaterials[0], extra = new Material(play);
        p.renderer.sharedMaterials = new[] { play, diffuse, extra };
        parent.gameObject.AddComponent<CombineChildren>();
        Host.Frame();
        Assert.False(quad.renderer.enabled || p.renderer.enabled);
        // With more than one material the parent gets no mesh; one child named Combined mesh is
        // made per material instead.
        Assert.Null(parent.GetComponent<MeshFilter>());
        GameObject[] made = parent.GetComponentsInChildren<Transform>().Select(t => t.gameObject)
            .Where(o => o.name == "Combined mesh").ToArray();
        Assert.Equal(3, made.Length);
        int[] Tris(Material m) {
            return made.Single(o => o.renderer.sharedMaterials[0] == m).GetComponent<MeshFilter>().sharedMesh.GetTriangles(0);
        }
        Assert.Equal(new[] { 0, 1, 2 }, Tris(play));
        // diffuse gathers p's submesh 1 (vertices 0 to 3), then the quad's 0,1,2,1,0,3 shifted by
        // p's four vertices to 4,5,6,5,4,7; extra, lacking a submesh, repeats submesh 1.
        Assert.Equal(new[] { 1, 0, 3, 4, 5, 6, 5, 4, 7 }, Tris(diffuse));
        Assert.Equal(new[] { 1, 0, 3 }, Tris(extra));
    }
}
