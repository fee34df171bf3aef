// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour, ScriptableObject): the
// lifecycle messages, coroutines and Invoke, driven by the frame loop in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        internal virtual void Attach(GameObject go)
        {
            owner = go;
        }

        /// <summary>The GameObject became active in the hierarchy (or the component was added to an active one).</summary>
        internal virtual void Activated()
        {
        }

        internal virtual void Deactivated()
        {
        }

        internal virtual void Destroyed()
        {
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (owner.activeCached) Deactivated();
            Destroyed();
            base.DestroyNow();
            if (!owner.destroying) owner.components.Remove(this);
        }

        /// <summary>
        /// An undefined tag simply compares unequal here, whereas Unity reports an error for a tag
        /// that is not defined.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return owner.tag == tag;
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInParent<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (!awoken || !gameObject.activeInHierarchy || destroyed) return;
                if (value) OnEnabled();
                else OnDisabled();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && !destroyed && gameObject.activeInHierarchy; }
        }

        internal override void Activated()
        {
            if (!awoken)
            {
                awoken = true;
                OnAwake();
            }
            if (enabledValue && gameObject.activeInHierarchy && !destroyed) OnEnabled();
        }

        internal override void Deactivated()
        {
            if (awoken && enabledValue) OnDisabled();
        }

        internal virtual void OnAwake()
        {
        }

        internal virtual void OnEnabled()
        {
        }

        internal virtual void OnDisabled()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly int executionOrder;

        public MonoBehaviour()
        {
            var order = (DefaultExecutionOrder)Attribute.GetCustomAttribute(GetType(), typeof(DefaultExecutionOrder), true);
            executionOrder = order == null ? 0 : order.order;
        }

        internal override void OnAwake()
        {
            Engine.AddBehaviour(this);
            Engine.SendLifecycle(this, "Awake");
        }

        internal override void OnEnabled()
        {
            Engine.SendLifecycle(this, "OnEnable");
        }

        internal override void OnDisabled()
        {
            Engine.SendLifecycle(this, "OnDisable");
        }

        internal override void Deactivated()
        {
            base.Deactivated();
            Engine.StopCoroutines(this, null);
        }

        internal override void Destroyed()
        {
            Engine.StopCoroutines(this, null);
            Engine.CancelInvokes(this, null);
            if (awoken)
            {
                Engine.behaviours.Remove(this);
                Engine.SendLifecycle(this, "OnDestroy");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            // If FindMethod finds no method of that name, the Invoke below throws a
            // NullReferenceException, whereas Unity only logs an error that the coroutine could
            // not be started.
            var method = Engine.FindMethod(GetType(), methodName);
            var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(this, c => c.routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvokes(this, methodName);
        }

    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            so.name = typeof(T).Name;
            var awake = Engine.FindMethod(typeof(T), "Awake");
            if (awake != null) Engine.SafeInvoke(so, awake, null);
            var onEnable = Engine.FindMethod(typeof(T), "OnEnable");
            if (onEnable != null) Engine.SafeInvoke(so, onEnable, null);
            return so;
        }
    }
}
