// Stand-in for Unity (UnityEngine): GameObject, its components, active flags, tags, layers and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static List<GameObject> s_All = new List<GameObject>();
		internal List<Component> m_Components = new List<Component>();
		internal bool m_bActive = true;
		internal bool m_bDontDestroy;
		internal bool m_bPrefab;
		private Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_bPrefab = StandInDriver.PrefabMode;
			if (!m_bPrefab) s_All.Add(this);
			m_Transform = (Transform)AddComponentRaw(typeof(Transform));
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any int is kept as the layer and any string as the tag; Unity rejects layers outside 0
		/// to 31 and throws for a tag that is not defined.
		/// </summary>
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		// Unity 3: `active` is the object's own flag; children keep theirs (SetActiveRecursively sets them all).
		public bool active
		{
			get { return m_bActive; }
			set
			{
				if (m_bActive == value) return;
				m_bActive = value;
				if (m_bPrefab) return;
				if (value) StandInDriver.OnActivated(this);
				else StandInDriver.OnDeactivated(this);
			}
		}
		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform.m_Children.ToArray()) child.gameObject.SetActiveRecursively(state);
		}

		//----------------------------
		internal Component AddComponentRaw(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			return c;
		}
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			Component c = AddComponentRaw(type);
			if (!m_bPrefab) StandInDriver.OnComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (c && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }
		public Component[] GetComponents(Type type)
		{
			List<Component> l = new List<Component>();
			foreach (Component c in m_Components) if (c && type.IsInstanceOfType(c)) l.Add(c);
			return l.ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			if (m_bActive) { Component c = GetComponent(type); if (c) return c; }
			foreach (Transform child in transform.m_Children)
			{
				Component c = child.gameObject.GetComponentInChildren(type);
				if (c) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component { return GetComponentInChildren(typeof(T)) as T; }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> l = new List<Component>();
			CollectInChildren(type, includeInactive, l);
			return l.ToArray();
		}
		private void CollectInChildren(Type type, bool includeInactive, List<Component> l)
		{
			if (m_bActive || includeInactive) l.AddRange(GetComponents(type));
			foreach (Transform child in transform.m_Children) child.gameObject.CollectInChildren(type, includeInactive, l);
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c);
		}

		// shortcuts of Unity 3
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		//----------------------------
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (m_bActive && !m_bPrefab)
				foreach (Component c in m_Components.ToArray())
					if (c is MonoBehaviour mb && mb && Messages.Call(mb, methodName, value, true)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}
		/// <summary>
		/// The options argument is ignored, so a missing receiver is never logged here, while Unity
		/// logs an error under RequireReceiver.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		//----------------------------
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in s_All)
					if (go && go.m_bActive && go.transform.parent == null && go.name == parts[0])
					{
						Transform t = go.transform.Find(parts[1]);
						if (t && t.gameObject.m_bActive) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in s_All) if (go && go.m_bActive && go.name == name) return go;
			return null;
		}
		/// <summary>
		/// An undefined tag just finds nothing and gives null here, whereas Unity throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in s_All) if (go && go.m_bActive && go.tag == tag) return go;
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
