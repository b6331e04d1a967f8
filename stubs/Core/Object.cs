// Stand-in for Unity (UnityEngine): Object, with Unity's null rules, Destroy, Instantiate and look-ups.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nNextID = 1;
		private readonly int m_nID = s_nNextID++;
		private string m_strName = "";
		internal bool m_bDestroyed;
		internal bool m_bDestroyQueued;

		public virtual string name { get { return m_strName; } set { m_strName = value ?? ""; } }
		public int GetInstanceID() { return m_nID; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return m_nID; }

		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_bDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		//----------------------------
		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
			StandInDriver.QueueDestroy(obj, Time.time + t);
		}
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go) go.transform.root.gameObject.m_bDontDestroy = true;
		}
		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> result = new List<Object>();
			// Results come in the creation order of the GameObjects, then in component order;
			// Unity promises no order, so the pop-up order of TowerPlaceManager, which follows
			// this array, is fixed here but not in Unity.
			foreach (GameObject go in GameObject.s_All.ToArray())
			{
				if (!go || !go.active) continue;
				if (type.IsInstanceOfType(go)) { result.Add(go); continue; }
				foreach (Component c in go.m_Components)
					if (c && type.IsInstanceOfType(c)) result.Add(c);
			}
			return result.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

		//----------------------------
		public static Object Instantiate(Object original) { return Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, (Vector3?)position, (Quaternion?)rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		private static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null) return CloneAsset(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy;
			using (StandInDriver.DeferAwake())
			{
				copy = CloneTree(srcRoot, null, map);
				copy.name = srcRoot.name + "(Clone)";
				copy.transform.localPosition = position ?? srcRoot.transform.position;
				copy.transform.localRotation = rotation ?? srcRoot.transform.rotation;
				copy.transform.localScale = srcRoot.transform.localScale;
				Func<object, object> remap = o => o is Object uo && map.TryGetValue(uo, out Object to) ? to : o;
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Transform || !(pair.Key is Component)) continue;
					((Component)pair.Value).CopyFrom((Component)pair.Key, remap);
				}
				if (!copy.m_bPrefab)
					foreach (Object o in map.Values)
						if (o is Component c && !(c is Transform)) StandInDriver.OnComponentAdded(c);
			}
			return original is Component ? map[original] : copy;
		}

		private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			map[src] = go;
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_bActive = src.m_bActive;
			map[src.transform] = go.transform;
			if (parent != null) go.transform.SetParentLocal(parent);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || !c) continue;
				map[c] = go.AddComponentRaw(c.GetType());
			}
			foreach (Transform child in src.transform.m_Children.ToArray())
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		private static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			for (Type t = original.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.Name != "m_nID" && !f.IsInitOnly) f.SetValue(copy, f.GetValue(original));
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}
}
