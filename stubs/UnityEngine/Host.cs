// Stand-in for the host that Unity is: it owns the scene and runs its frames. Not an engine class.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public static class Host {
        internal static List<GameObject> objects = new List<GameObject>();

        /// <summary>
        /// The live components of type T in the scene, in the order their objects were made.
        /// </summary>
        internal static List<T> Live<T>() where T : Component {
            return objects.ToList().SelectMany(o => o.components.OfType<T>()).Where(c => c).ToList();
        }

        /// <summary>
        /// One frame: input, Start for new behaviours, physics, Update, LateUpdate.
        /// </summary>
        public static void Frame() {
            Input.NextFrame();
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => !b.started)) {
                b.started = true;
                b.Send("Start");
            }
            foreach (Rigidbody r in Live<Rigidbody>()) { r.Step(Time.deltaTime); }
            Send("Update");
            Send("LateUpdate");
        }

        /// <summary>
        /// The objects at the top of the scene's hierarchy.
        /// </summary>
        public static GameObject[] Roots() { return objects.Where(o => o.transform.parent == null).ToArray(); }

        public static void Pause(bool pause) { Send("OnApplicationPause", pause); }
        public static void Quit() { Send("OnApplicationQuit"); }

        /// <summary>
        /// Destroys every object, for a new scene.
        /// </summary>
        public static void Clear() {
            foreach (GameObject o in objects.ToList()) { Object.Destroy(o); }
            Input.mouseHeld = false;
            Input.keysHeld.Clear();
            Input.NextFrame();
            Input.NextFrame();
        }

        static void Send(string message, params object[] args) {
            foreach (MonoBehaviour b in Live<MonoBehaviour>()) {
                if (b && b.enabled) { b.Send(message, args); }
            }
        }
    }
}
