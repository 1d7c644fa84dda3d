// Stand-in for the Unity engine (UnityEngine): GameObject (name, activity, components, messages, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, assetRoot, dying;
        readonly Transform tr;

        public GameObject(string name)
        {
            this.name = name;
            tr = (Transform)AddRaw(typeof(Transform));
            Engine.Register(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (tr.parent is null || tr.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => tr.root.gameObject.assetRoot;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed) return;
            activeSelfFlag = value;
            Engine.Refresh(this, true);
        }

        internal Component AddRaw(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            components.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component
        {
            var c = AddRaw(typeof(T));
            Engine.Refresh(this, false);
            return (T)c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T t && !c.destroyed) l.Add(t); return l.ToArray(); }
        // The object itself is searched whatever its active state (MenuManager finds the carousel on its inactive screen root).
        public T GetComponentInChildren<T>() { var own = GetComponent<T>(); if (own != null) return own; var l = GetComponentsInChildren<T>(false); return l.Length > 0 ? l[0] : default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, includeInactive); return l.ToArray(); }
        void Collect<T>(List<T> l, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            l.AddRange(GetComponents<T>());
            foreach (var ch in tr.children) ch.gameObject.Collect(l, includeInactive);
        }

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) any |= Engine.Send(c, methodName, value, value != null);
            // A missing receiver is only written to the host log here, whereas Unity reports it as
            // an error in its console.
            if (!any && options == SendMessageOptions.RequireReceiver)
                Engine.Log.WriteLine($"SendMessage {methodName} has no receiver! ({name})");
        }

        public static GameObject Find(string name)
        {
            foreach (var o in Engine.FindAll(typeof(GameObject))) if (o.name == name) return (GameObject)o;
            return null;
        }
    }
}
