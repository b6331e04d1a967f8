// Stand-in for Unity (UnityEngine): MonoBehaviour with Invoke and coroutines, and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// MonoBehaviour hands Invoke and coroutines to StandInDriver, while Messages looks up message
	/// methods by name through reflection, caching every lookup per type, misses included, and
	/// calls them.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken, m_bStarted, m_bOnEnableCalled;

		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) { StandInDriver.AddInvoke(this, methodName, time, -1); }

		public Coroutine StartCoroutine(IEnumerator routine) { return StandInDriver.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { StandInDriver.StopCoroutines(this, null); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;
		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal string m_strName;
		internal object m_Wait;
		internal float m_fWaitUntil;
		internal int m_nFrame;
		internal bool m_bDone;
	}
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_bDone;
		public bool isDone { get { return m_bDone; } }
	}

	// Unity's messages: methods found by name on the script's type, public or not.
	internal static class Messages
	{
		private static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			if (s_Cache.TryGetValue((type, name), out MethodInfo found)) return found;
			MethodInfo best = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod && (best == null || m.GetParameters().Length < best.GetParameters().Length))
						best = m;
			s_Cache[(type, name)] = best;
			return best;
		}

		// Calls the message if the script has it; a returned IEnumerator runs as a coroutine (as Start can).
		internal static bool Call(MonoBehaviour mb, string name, object value, bool passValue)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) return false;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				// A value of another type goes through Convert.ChangeType; if that throws, the
				// method gets the parameter type's default instead.
				if (value != null && !pt.IsInstanceOfType(value))
				{
					try { value = Convert.ChangeType(value, pt); }
					catch (Exception) { if (pt.IsValueType) value = Activator.CreateInstance(pt); else value = null; }
				}
				else if (value == null && pt.IsValueType) value = Activator.CreateInstance(pt);
				args = new[] { value };
			}
			object r;
			try { r = m.Invoke(m.IsStatic ? null : mb, args); }
			catch (TargetInvocationException e) { StandInDriver.ReportException(e.InnerException); return true; }
			if (r is IEnumerator routine) mb.StartCoroutine(routine);
			return true;
		}
	}
}
