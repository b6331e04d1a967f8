// Stand-in for Unity (UnityEngine): legacy animation: clips with events, animation states and the Animation component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	// Clips are scene data: the start makes them blank, with a length, a wrap mode and the events the code waits for
	// (and, where the code relies on a clip to show or hide something, Transform curves).
	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		private readonly List<(string path, string property, AnimationCurve curve)> m_Curves = new List<(string, string, AnimationCurve)>();

		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
			set { m_Events.Clear(); foreach (AnimationEvent e in value) AddEvent(e); }
		}
		// Kept sorted by time (stable), the order in which they fire.
		public void AddEvent(AnimationEvent evt)
		{
			int i = m_Events.Count;
			while (i > 0 && m_Events[i - 1].time > evt.time) i--;
			m_Events.Insert(i, evt);
		}
		// Transform curves only: "localPosition.x" ... "localScale.z" of the object at relativePath ("" = the animated one).
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (type == typeof(Transform)) m_Curves.Add((relativePath, propertyName, curve));
		}
		internal void Sample(Transform root, float time)
		{
			foreach ((string path, string property, AnimationCurve curve) in m_Curves)
			{
				Transform t = path == "" ? root : root.Find(path);
				if (t == null) continue;
				int axis = property[property.Length - 1] - 'x';
				bool scale = property.StartsWith("localScale");
				Vector3 v = scale ? t.localScale : t.localPosition;
				v[axis] = curve.Evaluate(time);
				if (scale) t.localScale = v; else t.localPosition = v;
			}
		}
	}

	public sealed class AnimationState
	{
		internal Animation m_Owner;
		internal float m_fTime;
		internal bool m_bEnabled;
		internal bool m_bFresh = true;   // at a start: events at the start time fire on the next step
		internal int m_nStamp;           // changes whenever the code moves or switches the state

		internal AnimationState(Animation owner, string name, AnimationClip clip) { m_Owner = owner; this.name = name; this.clip = clip; }

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float time { get { return m_fTime; } set { m_fTime = value; m_bFresh = value == 0; m_nStamp++; } }
		public float normalizedTime
		{
			get { float l = length; return l > 0 ? m_fTime / l : (m_bFresh ? 0f : 1f); }
			set { time = value * length; }
		}
		public float speed { get; set; } = 1f;
		public float normalizedSpeed { get { float l = length; return l > 0 ? speed / l : 0f; } set { speed = value * length; } }
		public bool enabled
		{
			get { return m_bEnabled; }
			set { if (value == m_bEnabled) return; if (value) m_bFresh = m_fTime == 0; m_bEnabled = value; m_nStamp++; }
		}
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }

		internal void Stop() { m_bEnabled = false; m_fTime = 0; m_bFresh = true; m_nStamp++; }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		private static readonly List<Animation> s_All = new List<Animation>();
		private List<AnimationState> m_States = new List<AnimationState>();
		private AnimationClip m_Clip;
		private bool m_bAutoDone;

		public Animation() { s_All.Add(this); }

		public AnimationClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
		}
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool isPlaying { get { AutoPlay(); return m_States.Exists(s => s.m_bEnabled); } }
		public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s == null) m_States.Add(s = new AnimationState(this, newName, clip));
			s.clip = clip;
			s.wrapMode = clip.wrapMode;
		}
		public int GetClipCount() { return m_States.Count; }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return m_Clip != null && Play(m_Clip.name, mode); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		// Stops the others (of the layer); a state that is already playing goes on, a stopped one starts where it is (0 after Stop).
		public bool Play(string animation, PlayMode mode)
		{
			AutoPlay();
			AnimationState s = this[animation];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found! (" + name + ")");
				return false;
			}
			foreach (AnimationState o in m_States)
				if (o != s && o.m_bEnabled && (mode == PlayMode.StopAll || o.layer == s.layer)) o.Stop();
			if (!s.m_bEnabled) { s.m_bEnabled = true; s.m_bFresh = s.m_fTime == 0; s.m_nStamp++; }
			s.weight = 1f;
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop() { AutoPlay(); foreach (AnimationState s in m_States) s.Stop(); }
		public void Stop(string name) { AutoPlay(); this[name]?.Stop(); }
		public void Rewind() { AutoPlay(); foreach (AnimationState s in m_States) s.time = 0; }
		public void Rewind(string name) { AutoPlay(); AnimationState s = this[name]; if (s != null) s.time = 0; }
		public bool IsPlaying(string name) { AutoPlay(); AnimationState s = this[name]; return s != null && s.m_bEnabled; }

		// playAutomatically: the default clip starts when the object is first active (before the code can play or stop it).
		private void AutoPlay()
		{
			if (m_bAutoDone || !m_bEnabled || m_GameObject == null || !m_GameObject.m_bActive || m_GameObject.m_bPrefab) return;
			m_bAutoDone = true;
			if (playAutomatically && m_Clip != null) Play(m_Clip.name);
		}

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			Animation src = (Animation)source;
			m_bEnabled = src.m_bEnabled;
			m_Clip = src.m_Clip;
			playAutomatically = src.playAutomatically;
			wrapMode = src.wrapMode;
			m_States = new List<AnimationState>();
			foreach (AnimationState s in src.m_States)
				m_States.Add(new AnimationState(this, s.name, s.clip) { speed = s.speed, wrapMode = s.wrapMode, layer = s.layer, weight = s.weight });
		}

		//---------------------------- time
		// Called once a frame with the scaled delta time.
		internal static void StepAll(float dt)
		{
			s_All.RemoveAll(a => !a);
			foreach (Animation a in s_All.ToArray())
			{
				if (!a || !a.m_bEnabled || a.m_GameObject == null || !a.m_GameObject.m_bActive || a.m_GameObject.m_bPrefab) continue;
				a.AutoPlay();
				foreach (AnimationState s in a.m_States.ToArray())
				{
					if (!a) break;
					if (!s.m_bEnabled || s.m_Owner != a) continue;
					a.Advance(s, dt);
					// the pose at the state's time; a clip that has run to its end keeps its last pose
					if (a && s.clip != null) s.clip.Sample(a.transform, s.m_bEnabled ? s.m_fTime : s.length);
				}
			}
		}

		private void Advance(AnimationState s, float dt)
		{
			float len = s.length, from = s.m_fTime, to = from + dt * s.speed;
			WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode != WrapMode.Default ? wrapMode : WrapMode.Once;
			bool fresh = s.m_bFresh;
			s.m_bFresh = false;
			int stamp = s.m_nStamp;
			if (len > 0 && (mode == WrapMode.Loop || mode == WrapMode.PingPong))
			{
				if (s.speed < 0) { s.m_fTime = mode == WrapMode.Loop ? ((to % len) + len) % len : Math.Max(to, 0f); return; }
				if (to - from > 100 * len) from = to - (to - from) % len - len;
				float a = from;
				bool inclusive = fresh;
				while (a < to || inclusive)
				{
					int k = (int)Math.Floor(a / len);
					if (mode == WrapMode.Loop && a - k * len >= len) k++;
					float end = Math.Min(to, (k + 1) * len);
					bool ok = mode == WrapMode.Loop || k % 2 == 0
						? Fire(s, a - k * len, end - k * len, inclusive, false, stamp)
						: Fire(s, (k + 1) * len - end, (k + 1) * len - a, false, true, stamp);
					if (!ok) return;
					if (end >= to) break;
					a = end;
					inclusive = mode == WrapMode.Loop;
				}
				if (mode == WrapMode.Loop)
				{
					bool moved = to > from;
					to %= len;
					if (to == 0 && moved) s.m_bFresh = true;   // the next cycle's start events fire on the next step
				}
				s.m_fTime = to;
				return;
			}
			if (s.speed < 0)
			{
				if (!Fire(s, Math.Max(to, 0f), from, false, true, stamp)) return;
				if (to > 0) s.m_fTime = to;
				else if (mode == WrapMode.ClampForever || mode == WrapMode.Loop || mode == WrapMode.PingPong) s.m_fTime = 0;
				else s.Stop();
				return;
			}
			if (!Fire(s, from, Math.Min(to, len), fresh, false, stamp)) return;
			if (to < len) s.m_fTime = to;
			else if (mode == WrapMode.ClampForever || mode == WrapMode.Loop || mode == WrapMode.PingPong) s.m_fTime = len;
			else s.Stop();
		}

		// Fires the clip's events in (lo, hi] going up (also at lo when inclusive), or in [lo, hi) going down.
		// False when an event's receiver moved, switched or destroyed the animation (the step then ends there).
		private bool Fire(AnimationState s, float lo, float hi, bool inclusive, bool down, int stamp)
		{
			if (s.clip == null || s.clip.m_Events.Count == 0) return true;
			AnimationEvent[] evs = s.clip.events;
			if (down) Array.Reverse(evs);
			foreach (AnimationEvent e in evs)
			{
				bool inside = down ? e.time >= lo && e.time < hi : (e.time > lo || (inclusive && e.time == lo)) && e.time <= hi;
				if (!inside) continue;
				s.m_fTime = e.time;   // the clip is at the event when its function runs (a state paused there goes on from there)
				Send(e);
				if (!this || s.m_nStamp != stamp || s.m_Owner != this) return false;
			}
			return true;
		}

		// The event's function gets the parameter that matches the receiver's argument type (float, int, string, the event, an Object).
		private void Send(AnimationEvent e)
		{
			if (string.IsNullOrEmpty(e.functionName)) return;
			object arg = null;
			foreach (Component c in m_GameObject.m_Components.ToArray())
			{
				MethodInfo m = c is MonoBehaviour mb && mb ? Messages.Find(mb.GetType(), e.functionName) : null;
				if (m == null || m.GetParameters().Length == 0) continue;
				Type t = m.GetParameters()[0].ParameterType;
				arg = t == typeof(float) ? e.floatParameter : t == typeof(int) ? e.intParameter : t == typeof(string) ? e.stringParameter
					: t == typeof(AnimationEvent) ? e : typeof(Object).IsAssignableFrom(t) ? (object)e.objectReferenceParameter : null;
				break;
			}
			m_GameObject.SendMessage(e.functionName, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
