// Stand-in for Unity's engine (UnityEngine): meshes, materials, lights and the orthographic camera. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum PrimitiveType {
        Quad = 5
    }

    public class Mesh : Object {
        Vector3[] _vertices = new Vector3[0];
        List<int[]> _triangles = new List<int[]>();
        public Color[] colors;

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }

        public int subMeshCount { get { return _triangles.Count; } }

        public int[] GetTriangles(int submesh) { return (int[])_triangles[submesh].Clone(); }

        /// <summary>
        /// Missing submesh slots are added here, so any index is accepted; Unity instead needs
        /// subMeshCount raised first and logs an error for an index past it, and it also checks the
        /// indices against the vertex count, which this stub skips.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) {
            while (_triangles.Count <= submesh) { _triangles.Add(new int[0]); }
            _triangles[submesh] = (int[])triangles.Clone();
        }

        internal Mesh Copy() {
            Mesh m = (Mesh)MemberwiseClone();
            m._triangles = _triangles.ToList();
            m.name = name + " Instance";
            return m;
        }

        /// <summary>
        /// A box of the given size whose top face lies at y 0.
        /// </summary>
        internal static Mesh Box(Vector3 size) {
            Mesh m = new Mesh { name = "Box" };
            float x = size.x / 2f, z = size.z / 2f;
            m._vertices = new Vector3[8];
            for (int i = 0; i < 8; i++) {
                m._vertices[i] = new Vector3((i & 1) == 0 ? -x : x, (i & 2) == 0 ? -size.y : 0f, (i & 4) == 0 ? -z : z);
            }
            m.SetTriangles(new int[] { 2, 6, 3, 3, 6, 7, 0, 1, 4, 1, 5, 4, 0, 2, 1, 1, 2, 3,
                4, 5, 6, 5, 7, 6, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 }, 0);
            return m;
        }

        internal static Mesh Quad() {
            Mesh m = new Mesh { name = "Quad" };
            m._vertices = new Vector3[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f),
                new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) };
            m.SetTriangles(new int[] { 0, 1, 2, 1, 0, 3 }, 0);
            return m;
        }
    }

    public class MeshFilter : Component {
        public Mesh sharedMesh;
        Mesh _mesh;

        /// <summary>
        /// The first read copies the shared mesh, so edits never reach a prefab or another object.
        /// </summary>
        public Mesh mesh {
            get {
                if (_mesh == null) { _mesh = sharedMesh = sharedMesh.Copy(); }
                return _mesh;
            }
            set { _mesh = sharedMesh = value; }
        }

        internal override void Cloned() { _mesh = null; }
    }

    public class Material : Object {
        public Color color = Color.white;
        public Shader shader;
        internal Renderer owner;

        public Material(Material source) {
            name = source.name;
            color = source.color;
            shader = source.shader;
        }

        internal Material(string name) { this.name = name; }
    }

    public class Shader : Object {
        /// <summary>
        /// Any name yields a new shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Renderer : Component {
        public bool enabled = true;
        public bool castShadows = true;
        public bool receiveShadows = true;
        Material[] _materials = new Material[0];

        public Material[] sharedMaterials {
            get { return (Material[])_materials.Clone(); }
            set { _materials = (Material[])value.Clone(); }
        }

        /// <summary>
        /// Reading gives this renderer its own copy of each material, named "NAME (Instance)".
        /// </summary>
        public Material[] materials {
            get {
                for (int i = 0; i < _materials.Length; i++) {
                    if (_materials[i].owner != this) {
                        _materials[i] = new Material(_materials[i]) { owner = this };
                        _materials[i].name += " (Instance)";
                    }
                }
                return sharedMaterials;
            }
        }

        public Material material {
            get { return materials[0]; }
            set { _materials = new Material[] { value }; }
        }

        internal override void Cloned() { _materials = sharedMaterials; }
    }

    public class MeshRenderer : Renderer {
    }

    public class Light : Behaviour {
        public Color color = Color.white;
    }

    public static class LayerMask {
        static readonly string[] _builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(_builtIn, layerName); }
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5f;

        /// <summary>
        /// The first camera in the scene.
        /// </summary>
        public static Camera main { get { return Host.Live<Camera>().FirstOrDefault(); } }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 ViewportToWorldPoint(Vector3 v) {
            float h = 2f * orthographicSize;
            return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * h * aspect, (v.y - 0.5f) * h, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) {
            return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));
        }
    }
}
