// A plain stand-in for the Unity engine, written for this project: the object model
// (objects, game objects, components, behaviours) with the lifecycle the Unity player gives them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private bool m_Destroyed;

        public string name { get; set; }

        /// <summary>
        /// Destroys the object at once: a game object with its components and children.
        /// </summary>
        static public void Destroy(Object inObject)
        {
            if (inObject == null)
                return;

            // Unity waits until after the current frame's Update loop to destroy the object. Here
            // OnDisable and OnDestroy run inside this call, and the object equals null once it
            // returns.
            inObject.OnDestroyObject();
            inObject.m_Destroyed = true;
        }

        /// <summary>
        /// There are no scenes here, so every object already survives a scene load.
        /// </summary>
        static public void DontDestroyOnLoad(Object inObject) { }

        internal virtual void OnDestroyObject() { }

        static private bool IsNull(Object inObject)
        {
            return ReferenceEquals(inObject, null) || inObject.m_Destroyed;
        }

        static public bool operator ==(Object inFirst, Object inSecond)
        {
            bool firstNull = IsNull(inFirst), secondNull = IsNull(inSecond);
            if (firstNull || secondNull)
                return firstNull && secondNull;
            return ReferenceEquals(inFirst, inSecond);
        }

        static public bool operator !=(Object inFirst, Object inSecond)
        {
            return !(inFirst == inSecond);
        }

        static public implicit operator bool(Object inObject)
        {
            return !IsNull(inObject);
        }

        public override bool Equals(object inOther)
        {
            return inOther is Object && this == (Object) inOther;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> m_Components = new List<Component>();
        private readonly Transform m_Transform;
        private bool m_ActiveSelf = true;

        public GameObject(string inName)
        {
            name = inName;
            m_Transform = new Transform();
            m_Transform.Attach(this);
            m_Components.Add(m_Transform);
            PlayerLoop.Register(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        internal List<Component> Components { get { return m_Components; } }

        public void SetActive(bool inbActive)
        {
            if (m_ActiveSelf == inbActive)
                return;

            bool wasActive = activeInHierarchy;
            m_ActiveSelf = inbActive;
            if (wasActive != activeInHierarchy)
                PropagateActive(inbActive);
        }

        private void PropagateActive(bool inbActive)
        {
            foreach (Component component in m_Components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                    behaviour.OnActiveChanged(inbActive);
            }
            foreach (Transform child in m_Transform.Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                    child.gameObject.PropagateActive(inbActive);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.Attach(this);
            m_Components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && activeInHierarchy)
                behaviour.OnActiveChanged(true);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_Components)
            {
                if (component is T)
                    return (T) (object) component;
            }
            return default(T);
        }

        /// <summary>
        /// Calls the named method on every component of this object, private ones included.
        /// </summary>
        public void SendMessage(string inMethodName, object inValue)
        {
            // As in Unity, an inactive object receives no messages.
            if (!activeInHierarchy)
                return;
            // A method that no component has is skipped silently. Unity's SendMessage, with its
            // default options, logs an error when nothing receives the message.
            foreach (Component component in m_Components.ToArray())
            {
                System.Reflection.MethodInfo method = PlayerLoop.FindMessage(component.GetType(), inMethodName);
                if (method != null)
                    method.Invoke(component, method.GetParameters().Length == 0 ? null : new object[] { inValue });
            }
        }

        internal override void OnDestroyObject()
        {
            foreach (Transform child in m_Transform.Children.ToArray())
                Destroy(child.gameObject);

            foreach (Component component in m_Components.ToArray())
                Destroy(component);

            m_Transform.SetParent(null);
            PlayerLoop.Unregister(this);
        }
    }

    public class Component : Object
    {
        private GameObject m_GameObject;

        internal void Attach(GameObject inGameObject)
        {
            m_GameObject = inGameObject;
            // The name is copied once, so a later rename of the game object leaves its components'
            // names unchanged. Unity's Component.name reads and writes the game object's name.
            name = inGameObject.name;
        }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        internal override void OnDestroyObject()
        {
            if (m_GameObject != null)
                m_GameObject.Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                OnEnabledChanged();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
        }

        internal virtual void OnEnabledChanged() { }
    }

    /// <summary>
    /// Receives the messages Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy
    /// and OnApplicationQuit, found by name on its class and base classes.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        private bool m_Awake;
        private bool m_Started;

        internal void Send(string inMessage)
        {
            System.Reflection.MethodInfo method = PlayerLoop.FindMessage(GetType(), inMessage);
            if (method != null && method.GetParameters().Length == 0)
                method.Invoke(this, null);
        }

        internal void OnActiveChanged(bool inbActive)
        {
            if (inbActive)
            {
                if (!m_Awake)
                {
                    m_Awake = true;
                    Send("Awake");
                }
                if (enabled && this)
                    Send("OnEnable");
            }
            else if (enabled && m_Awake)
            {
                Send("OnDisable");
            }
        }

        internal override void OnEnabledChanged()
        {
            if (m_Awake && gameObject.activeInHierarchy)
                Send(enabled ? "OnEnable" : "OnDisable");
        }

        internal override void OnDestroyObject()
        {
            if (m_Awake)
            {
                if (isActiveAndEnabled)
                    Send("OnDisable");
                Send("OnDestroy");
            }
            base.OnDestroyObject();
        }

        /// <summary>
        /// Runs Start once, before the first Update.
        /// </summary>
        internal void TryStart()
        {
            if (!m_Started)
            {
                m_Started = true;
                Send("Start");
            }
        }
    }

    public class ScriptableObject : Object
    {
        static public T CreateInstance<T>() where T : ScriptableObject, new()
        {
            // Only the constructor runs. Unity also sends a new ScriptableObject Awake and
            // OnEnable, which this stub never does.
            return new T();
        }
    }

    /// <summary>
    /// Position without rotation or scale: the world position is the parent's plus localPosition.
    /// </summary>
    public class Transform : Component
    {
        private Transform m_Parent;
        private readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Transform parent { get { return m_Parent; } }
        internal List<Transform> Children { get { return m_Children; } }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        /// <summary>
        /// Keeps the world position, as Unity's SetParent does by default.
        /// </summary>
        public void SetParent(Transform inParent)
        {
            Vector3 world = position;
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            // Reparenting here sends no OnEnable or OnDisable, even where it changes
            // activeInHierarchy. Unity sends them when a move under a parent changes that state.
            m_Parent = inParent;
            if (m_Parent != null)
                m_Parent.m_Children.Add(this);
            position = world;
        }

        public void SetPositionAndRotation(Vector3 inPosition, Quaternion inRotation)
        {
            position = inPosition;
            rotation = inRotation;
        }
    }
}
