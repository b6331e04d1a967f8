// Stand-in for Unity (UnityEngine): Component and Behaviour.
using System;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Every shortcut property and lookup forwards to the owning GameObject through m_GameObject,
	/// and CopyFrom carries a component's fields into its Instantiate copy, the enabled flag
	/// included.
	/// </summary>
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

		public Renderer renderer { get { return m_GameObject.renderer; } }
		public Animation animation { get { return m_GameObject.animation; } }
		public Collider collider { get { return m_GameObject.collider; } }
		public Rigidbody rigidbody { get { return m_GameObject.rigidbody; } }
		public AudioSource audio { get { return m_GameObject.audio; } }
		public ParticleEmitter particleEmitter { get { return m_GameObject.particleEmitter; } }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.SendMessageUpwards(methodName, value, options); }

		// Instantiate: a copy gets the fields of its original. Unity copies what it serializes (public fields and
		// [SerializeField] ones, arrays, lists and [Serializable] classes deeply); the engine's own components copy
		// all of their state. References to objects inside the copied tree are remapped to the copy.
		internal virtual void CopyFrom(Component source, Func<object, object> remap)
		{
			bool engine = GetType().Assembly == typeof(Component).Assembly;
			for (Type t = GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral) continue;
					if (t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
					if (!engine && !Serialization.IsSerialized(f)) continue;
					f.SetValue(this, engine ? remap(f.GetValue(source)) : Serialization.Copy(f.GetValue(source), f.FieldType, remap));
				}
			if (this is Behaviour b) b.m_bEnabled = ((Behaviour)source).m_bEnabled;
		}
	}

	public class Behaviour : Component
	{
		internal bool m_bEnabled = true;
		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value) return;
				m_bEnabled = value;
				// Only MonoBehaviours report the change to StandInDriver; other Behaviours such as
				// Animation and AudioSource just flip m_bEnabled, which their own stepping reads.
				if (this is MonoBehaviour mb) StandInDriver.OnEnabledChanged(mb);
			}
		}
	}
}
