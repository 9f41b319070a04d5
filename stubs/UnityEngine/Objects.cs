// Stand-in for Unity's engine (UnityEngine): objects, components and transforms of the scene the host runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        string _name = string.Empty;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        /// <summary>
        /// A destroyed object equals null, as in the engine.
        /// </summary>
        public static bool operator ==(Object a, Object b) { return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        /// <summary>
        /// Deep-clones a GameObject with its components and children into the scene.
        /// </summary>
        public static Object Instantiate(Object original) {
            // Only a GameObject can be cloned in this stub; passing a component fails the cast.
            // Unity also accepts a component: it clones that component's GameObject and returns
            // the matching component.
            GameObject go = ((GameObject)original).Clone(null);
            go.name = original.name + "(Clone)";
            return go;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            GameObject go = (GameObject)Instantiate(original);
            go.transform.position = position;
            go.transform.rotation = rotation;
            return go;
        }

        public static void Destroy(Object obj) {
            if (!Alive(obj)) { return; }
            // Removal happens at once in this stub. Unity's Destroy waits until the end of the
            // current frame's update, so the object is still reachable until then.
            obj.destroyed = true;
            if (obj is Component c) {
                c.gameObject.components.Remove(c);
            } else if (obj is GameObject go) {
                foreach (Transform child in go.transform.children.ToArray()) { Destroy(child.gameObject); }
                go.transform.Attach(null);
                foreach (Component k in go.components) { k.destroyed = true; }
                Host.objects.Remove(go);
            }
        }

        /// <summary>
        /// In Unity this differs from Destroy by acting at once. Here both are the same call.
        /// </summary>
        public static void DestroyImmediate(Object obj) { Destroy(obj); }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public int layer;

        public GameObject() : this("New Game Object") { }

        /// <summary>
        /// Joins the scene, except while Resources builds a prefab.
        /// </summary>
        public GameObject(string name) {
            this.name = name;
            if (!Resources.loading) { Host.objects.Add(this); }
            transform = AddComponent<Transform>();
        }

        internal GameObject Clone(Transform parent) {
            GameObject go = (GameObject)MemberwiseClone();
            go.components = new List<Component>();
            Host.objects.Add(go);
            foreach (Component c in components) {
                Component k = c.CloneTo(go);
                go.components.Add(k);
            }
            go.transform = go.GetComponent<Transform>();
            go.transform.Attach(parent);
            foreach (Transform child in transform.children) { child.gameObject.Clone(go.transform); }
            return go;
        }

        public static GameObject CreatePrimitive(PrimitiveType type) {
            GameObject go = new GameObject(type.ToString());
            // Every primitive type gets a quad mesh and a MeshCollider here. Unity gives each type
            // its own mesh and a matching collider, for example a BoxCollider for a cube.
            go.AddComponent<MeshFilter>().sharedMesh = Mesh.Quad();
            go.AddComponent<MeshRenderer>().sharedMaterials = new Material[] { new Material("Default-Diffuse") };
            go.AddComponent<MeshCollider>();
            return go;
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            // Only Awake is sent here. Unity also calls OnEnable on an enabled behaviour right
            // after Awake.
            c.Send("Awake");
            return c;
        }

        /// <summary>
        /// Finds the type by name in the engine and the loaded game assemblies.
        /// </summary>
        public Component AddComponent(string className) {
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(className) ?? a.GetType("UnityEngine." + className)).First(t => t != null);
            return AddComponent(type);
        }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

        public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>
        /// This object's components first, then each child's depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component {
            return components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Component : Object {
        public GameObject gameObject;

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }

        internal Component CloneTo(GameObject owner) {
            // The copy is shallow, so fields that point into the cloned hierarchy still point at
            // the original's objects. Unity's Instantiate redirects such references to the new
            // copies.
            Component c = (Component)MemberwiseClone();
            c.gameObject = owner;
            c.Cloned();
            return c;
        }

        /// <summary>
        /// Lets a clone drop what it must not share with its original.
        /// </summary>
        internal virtual void Cloned() { }

        /// <summary>
        /// Calls the named message method, public or not, if the component has one.
        /// </summary>
        internal void Send(string message, params object[] args) {
            MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, args.Select(a => a.GetType()).ToArray(), null);
            if (m == null) { return; }
            try {
                m.Invoke(this, args);
            } catch (TargetInvocationException e) {
                // The engine logs a script's exception and goes on with the frame.
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;
    }

    public class Transform : Component {
        Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal override void Cloned() { children = new List<Transform>(); _parent = null; }

        internal void Attach(Transform parent) {
            if (_parent != null) { _parent.children.Remove(this); }
            _parent = parent;
            if (parent != null) { parent.children.Add(this); }
        }

        /// <summary>
        /// Keeps the world position and rotation.
        /// </summary>
        public Transform parent {
            get { return _parent; }
            // Only world position and rotation are kept here; localScale stays as it was. Unity
            // also adjusts the local scale so that the world scale holds.
            set {
                Vector3 p = position;
                Quaternion r = rotation;
                Attach(value);
                position = p;
                rotation = r;
            }
        }

        public Vector3 position {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint(value); }
        }

        public Quaternion rotation {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        /// <summary>
        /// Getter only in this stub. Unity's localEulerAngles can also be set.
        /// </summary>
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } }

        public Transform GetChild(int index) { return children[index]; }

        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle) {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint(p); }

        public Matrix4x4 localToWorldMatrix {
            get {
                Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return _parent == null ? m : _parent.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix {
            get {
                Matrix4x4 m = Matrix4x4.InverseTRS(localPosition, localRotation, localScale);
                return _parent == null ? m : m * _parent.worldToLocalMatrix;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute {
        /// <summary>
        /// Both bounds are dropped here. Unity's RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute {
        public AddComponentMenu(string menuName) { }
    }
}
