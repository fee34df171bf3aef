// Stand-in for the Unity engine (UnityEngine.GameObject): components, active state with the
// lifecycle calls it triggers, tags, layers, scenes, finding and cloning.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Models a game object as a list of components headed by its Transform, a scene reference and
    /// a cached active flag that RefreshActive recomputes down the tree before sending activation
    /// calls, while lookups walk the loaded scenes' roots and their children.
    /// </summary>
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        internal bool isAsset;
        bool activeSelfValue = true;
        internal bool activeCached;
        internal bool destroying;

        /// <summary>
        /// Any string can be assigned and compared here, unlike Unity, which throws when a tag that
        /// is not defined in the project's tag list is assigned.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept, unlike Unity, which logs an error and refuses a layer outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            var t = new Transform();
            t.Attach(this);
            components.Add(t);
            sceneData = Engine.buildingAsset ? null : SceneManager.CreationScene();
            isAsset = sceneData == null;
            if (sceneData != null) sceneData.roots.Add(this);
            activeCached = ComputeActive();
            foreach (var type in componentTypes) AddComponent(type);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Scene scene
        {
            get { return new Scene(sceneData); }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get { return activeCached; }
        }

        internal bool ComputeActive()
        {
            if (!activeSelfValue || destroyed) return false;
            var parent = transform.parent;
            if (parent != null) return parent.gameObject.activeCached;
            return sceneData != null && sceneData.isLoaded && !isAsset;
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            RefreshActive();
        }

        internal void RefreshActive()
        {
            RefreshActive(new[] { this });
        }

        /// <summary>
        /// Recomputes activeInHierarchy for these trees first, then calls Awake/OnEnable/OnDisable on
        /// the objects that changed: by script execution order, then parents before children (so a
        /// parent's Awake sees its children active, as in Unity).
        /// </summary>
        internal static void RefreshActive(IEnumerable<GameObject> roots)
        {
            var changed = new List<GameObject>();
            foreach (var root in roots) root.CollectActivityChanges(changed);
            var calls = changed.SelectMany(go => go.components.ToArray(), (go, c) => new { go, c });
            foreach (var call in calls.OrderBy(call => call.c is MonoBehaviour ? ((MonoBehaviour)call.c).executionOrder : 0))
            {
                if (call.go.activeCached && !call.c.destroyed) call.c.Activated();
                else if (!call.go.activeCached) call.c.Deactivated();
            }
        }

        void CollectActivityChanges(List<GameObject> changed)
        {
            bool now = ComputeActive();
            if (now != activeCached)
            {
                activeCached = now;
                changed.Add(this);
            }
            foreach (Transform child in transform.Children())
            {
                child.gameObject.CollectActivityChanges(changed);
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transform;
            if (typeof(Transform).IsAssignableFrom(componentType)) return ReplaceTransform(componentType);
            var c = (Component)Activator.CreateInstance(componentType, true);
            InitSerializedFields(c);
            c.Attach(this);
            components.Add(c);
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && GetComponent(needed) == null) AddComponent(needed);
                }
            }
            if (activeCached) c.Activated();
            return c;
        }

        /// <summary>Swaps the Transform for a subclass (RectTransform), keeping its place and children.</summary>
        internal Transform ReplaceTransform(Type type)
        {
            var old = transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.Attach(this);
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            components[0] = t;
            var parent = old.parent;
            old.SetParentRaw(null);
            t.SetParentRaw(parent);
            foreach (var child in old.Children()) child.SetParentRaw(t);
            return t;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T && !c.destroyed) return (T)(object)c;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeCached) return;
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.Children())
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentsInParent<T>().FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (var t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeCached) found.AddRange(t.gameObject.GetComponents<T>());
            }
            return found.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.OfType<MonoBehaviour>().ToArray())
            {
                var method = Engine.FindMethod(c.GetType(), methodName);
                if (method == null) continue;
                received = true;
                Engine.SafeInvoke(c, method, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var root in AllLoadedRoots())
                {
                    if (root.name != parts[0] || !root.activeCached) continue;
                    var t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeCached) return t.gameObject;
                }
                return null;
            }
            return AllLoaded().FirstOrDefault(go => go.activeCached && go.name == name);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        /// <summary>
        /// A tag that is not defined just finds nothing in this stub, unlike Unity, which throws
        /// for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return AllLoaded().Where(go => go.activeCached && go.tag == tag).ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // The mesh is empty, with no vertices, unlike Unity's built-in primitive meshes.
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                // Plane and Quad get a BoxCollider in this stub, whereas Unity gives them a
                // MeshCollider.
                default: go.AddComponent<BoxCollider>(); break;
            }
            return go;
        }

        internal static IEnumerable<GameObject> AllLoadedRoots()
        {
            return SceneManager.AllScenes().Where(s => s.isLoaded).SelectMany(s => s.roots.ToArray());
        }

        internal static IEnumerable<GameObject> AllLoaded()
        {
            foreach (var root in AllLoadedRoots())
            {
                foreach (var go in root.SelfAndDescendants()) yield return go;
            }
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.Children())
            {
                foreach (var go in child.gameObject.SelfAndDescendants()) yield return go;
            }
        }

        internal void MoveToScene(SceneData target)
        {
            if (sceneData != null) sceneData.roots.Remove(this);
            foreach (var go in SelfAndDescendants()) go.sceneData = target;
            isAsset = false;
            if (target != null && transform.parent == null) target.roots.Add(this);
            RefreshActive();
        }

        internal void OnParentChanged(Transform oldParent)
        {
            if (oldParent == null && sceneData != null) sceneData.roots.Remove(this);
            var parent = transform.parent;
            if (parent != null)
            {
                var target = parent.gameObject.sceneData;
                bool asset = parent.gameObject.isAsset;
                foreach (var go in SelfAndDescendants())
                {
                    go.sceneData = target;
                    go.isAsset = asset;
                }
            }
            else if (sceneData != null)
            {
                sceneData.roots.Add(this);
            }
            RefreshActive();
        }

        internal GameObject CloneDetached(Dictionary<Object, Object> map)
        {
            Engine.buildingAsset = true;
            GameObject clone;
            try
            {
                clone = new GameObject(name);
            }
            finally
            {
                Engine.buildingAsset = false;
            }
            map[this] = clone;
            clone.tag = tag;
            clone.layer = layer;
            clone.activeSelfValue = activeSelfValue;
            clone.hideFlags = hideFlags;
            var t = transform.GetType() == typeof(Transform) ? clone.transform : clone.ReplaceTransform(transform.GetType());
            t.localPosition = transform.localPosition;
            t.localRotation = transform.localRotation;
            t.localScale = transform.localScale;
            map[transform] = t;
            foreach (var c in components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.Children())
            {
                var childClone = child.gameObject.CloneDetached(map);
                childClone.transform.SetParentRaw(t);
            }
            return clone;
        }

        internal void AttachClone(Transform parent, bool worldPositionStays)
        {
            isAsset = false;
            if (parent != null)
            {
                transform.SetParent(parent, worldPositionStays);
            }
            else
            {
                MoveToScene(SceneManager.CreationScene());
            }
        }

        internal override void DestroyNow()
        {
            if (destroying) return;
            destroying = true;
            foreach (Transform child in transform.Children().ToArray())
            {
                child.gameObject.DestroyNow();
            }
            if (activeCached)
            {
                activeCached = false;
                foreach (var c in components.ToArray()) c.Deactivated();
            }
            foreach (var c in components.ToArray()) c.DestroyNow();
            base.DestroyNow();
            var parent = transform.parent;
            if (parent != null) parent.RemoveChild(transform);
            else if (sceneData != null) sceneData.roots.Remove(this);
        }
    }
}
