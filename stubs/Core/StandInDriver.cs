// Not a Unity API: the stand-in's own driver. The start program (host/) and the tests use it to register scene
// builders, load the first scene, run frames and set the input, as Unity's player loop would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class StandInDriver
	{
		/// <summary>
		/// Every frame lasts exactly this long in game time, scaled by the time scale, while
		/// Unity's deltaTime follows the measured length of each real frame.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		public static Action<string> Output = Console.WriteLine;
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool QuitRequested { get; set; }

		private static string s_strDataFolder;
		public static string DataFolder
		{
			get { return s_strDataFolder ?? (s_strDataFolder = Environment.GetEnvironmentVariable("JELLY_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "jelly-data")); }
			set { PlayerPrefs.Save(); s_strDataFolder = value; PlayerPrefs.Forget(); }
		}

		private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		private static readonly List<(string name, bool additive, AsyncOperation op)> s_Loads = new List<(string, bool, AsyncOperation)>();
		internal static string s_strLevelName = "";
		internal static float s_fLevelLoadTime;
		private static int s_nDefer, s_nPrefab;
		private static readonly List<Component> s_Deferred = new List<Component>();
		private static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<(MonoBehaviour mb, string name, float time, float repeat)> s_Invokes = new List<(MonoBehaviour, string, float, float)>();

		public static void Print(string line) { Output?.Invoke(line); }
		internal static void ReportException(Exception e)
		{
			Exceptions.Add(e);
			Print("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		//---------------------------- scenes
		public static void RegisterScene(string name, Action builder) { s_Builders[name] = builder; }
		public static bool HasScene(string name) { return s_Builders.ContainsKey(name); }
		public static string SceneName { get { return s_strLevelName; } }
		internal static bool IsLoading { get { return s_Loads.Count > 0; } }

		// Loads a scene now (the first scene of the program).
		public static void LoadScene(string name)
		{
			AsyncOperation op = RequestLoad(name, false);
			ProcessLoads();
		}
		internal static AsyncOperation RequestLoad(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			if (!s_Builders.ContainsKey(name))
				Debug.LogError("Level '" + name + "' couldn't be loaded because it is not a scene that the start builds.");
			else s_Loads.Add((name, additive, op));
			return op;
		}
		private static void ProcessLoads()
		{
			while (s_Loads.Count > 0)
			{
				(string name, bool additive, AsyncOperation op) = s_Loads[0];
				s_Loads.RemoveAt(0);
				Print("[scene] " + (additive ? "adding " : "loading ") + name);
				if (!additive)
				{
					foreach (GameObject go in GameObject.s_All.ToArray())
						if (go && go.transform.parent == null && !go.m_bDontDestroy) DestroyNow(go);
					s_strLevelName = name;
					s_fLevelLoadTime = Time.s_fTime;
				}
				using (DeferAwake()) s_Builders[name]();
				op.m_bDone = true;
			}
		}

		//---------------------------- object life
		public static bool PrefabMode { get { return s_nPrefab > 0; } }
		// Objects made inside `using (StandInDriver.Prefabs())` are prefabs: templates for Instantiate, outside the scene.
		public static IDisposable Prefabs() { s_nPrefab++; return new Scope(() => s_nPrefab--); }
		// Components added inside get Awake/OnEnable when the scope ends, after their fields are set (as a scene loads).
		public static IDisposable DeferAwake() { s_nDefer++; return new Scope(EndDefer); }
		private sealed class Scope : IDisposable
		{
			private Action m_End;
			public Scope(Action end) { m_End = end; }
			public void Dispose() { m_End?.Invoke(); m_End = null; }
		}
		private static void EndDefer()
		{
			if (--s_nDefer > 0) return;
			while (s_Deferred.Count > 0)
			{
				Component[] list = s_Deferred.ToArray();
				s_Deferred.Clear();
				foreach (Component c in list) if (c is MonoBehaviour mb && mb && mb.gameObject.m_bActive) Wake(mb);
			}
		}
		internal static void OnComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			if (s_nDefer > 0) s_Deferred.Add(c);
			else if (c.gameObject.m_bActive) Wake(mb);
		}
		private static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_bAwoken) { mb.m_bAwoken = true; Messages.Call(mb, "Awake", null, false); }
			if (mb && mb.m_bEnabled && mb.gameObject.m_bActive && !mb.m_bOnEnableCalled) { mb.m_bOnEnableCalled = true; Messages.Call(mb, "OnEnable", null, false); }
		}
		internal static void OnActivated(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb && mb)
				{
					if (s_nDefer > 0 && !mb.m_bAwoken) { if (!s_Deferred.Contains(mb)) s_Deferred.Add(mb); }
					else Wake(mb);
				}
		}
		internal static void OnDeactivated(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb && mb && mb.m_bOnEnableCalled) { mb.m_bOnEnableCalled = false; Messages.Call(mb, "OnDisable", null, false); }
			s_Coroutines.RemoveAll(co => co.m_Owner.gameObject == go);
		}
		internal static void OnEnabledChanged(MonoBehaviour mb)
		{
			if (mb.gameObject.m_bPrefab || !mb.gameObject.m_bActive || !mb.m_bAwoken) return;
			if (mb.m_bEnabled && !mb.m_bOnEnableCalled) { mb.m_bOnEnableCalled = true; Messages.Call(mb, "OnEnable", null, false); }
			else if (!mb.m_bEnabled && mb.m_bOnEnableCalled) { mb.m_bOnEnableCalled = false; Messages.Call(mb, "OnDisable", null, false); }
		}

		internal static void QueueDestroy(Object obj, float time)
		{
			if (obj.m_bDestroyQueued) return;
			obj.m_bDestroyQueued = true;
			s_Destroys.Add((obj, time));
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_bDestroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				go.transform.SetParentLocal(null);
				go.transform.m_bDestroyed = true;
				go.m_bDestroyed = true;
				GameObject.s_All.Remove(go);
				return;
			}
			if (obj is MonoBehaviour mb)
			{
				if (mb.m_bOnEnableCalled) { mb.m_bOnEnableCalled = false; Messages.Call(mb, "OnDisable", null, false); }
				if (mb.m_bAwoken) Messages.Call(mb, "OnDestroy", null, false);
				s_Coroutines.RemoveAll(co => co.m_Owner == mb);
				s_Invokes.RemoveAll(i => i.mb == mb);
			}
			if (obj is Component comp && comp.gameObject != null) comp.gameObject.m_Components.Remove(comp);
			obj.m_bDestroyed = true;
		}

		//---------------------------- invoke and coroutines
		internal static void AddInvoke(MonoBehaviour mb, string name, float delay, float repeat) { s_Invokes.Add((mb, name, Time.s_fTime + delay, repeat)); }
		internal static void CancelInvoke(MonoBehaviour mb, string name) { s_Invokes.RemoveAll(i => i.mb == mb && (name == null || i.name == name)); }
		internal static bool IsInvoking(MonoBehaviour mb, string name) { return s_Invokes.Exists(i => i.mb == mb && i.name == name); }

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_Owner = mb };
			if (routine == null) { co.m_bDone = true; return co; }
			co.m_strName = routine.GetType().Name;
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour mb, string methodName)
		{
			foreach (Coroutine co in s_Coroutines)
				if (co.m_Owner == mb && (methodName == null || co.m_strName.Contains("<" + methodName + ">"))) co.m_bDone = true;
		}
		private static void Advance(Coroutine co)
		{
			co.m_nFrame = Time.s_nFrame;
			while (co.m_Stack.Count > 0 && !co.m_bDone)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { ReportException(e); co.m_bDone = true; return; }
				if (!more) { co.m_Stack.Pop(); continue; }
				object wait = top.Current;
				if (wait is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
				co.m_Wait = wait;
				if (wait is WaitForSeconds w) co.m_fWaitUntil = Time.s_fTime + w.m_fSeconds;
				return;
			}
			co.m_bDone = true;
		}
		private static bool Ready(Coroutine co)
		{
			object w = co.m_Wait;
			if (w is WaitForSeconds) return Time.s_fTime >= co.m_fWaitUntil;
			if (w is Coroutine other) return other.m_bDone;
			if (w != null)
			{
				PropertyInfo p = w.GetType().GetProperty("isDone");
				if (p != null && p.PropertyType == typeof(bool)) return (bool)p.GetValue(w);
			}
			// Null, and any value without a bool isDone property, resumes on the first later frame
			// whatever its type, while Unity gives WaitForEndOfFrame and WaitForFixedUpdate their
			// own timing within or after the frame.
			return co.m_nFrame < Time.s_nFrame;
		}

		//---------------------------- frames
		private static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject go in GameObject.s_All.ToArray())
			{
				if (!go || !go.m_bActive) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb && mb && mb.m_bEnabled && mb.gameObject.m_bActive) yield return mb;
			}
		}
		private static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_bStarted && mb && mb.m_bEnabled && mb.gameObject.m_bActive) Messages.Call(mb, message, null, false);
		}

		// One frame of Unity's player loop.
		public static void Step()
		{
			Time.s_nFrame++;
			Time.s_fDelta = FrameTime * Time.s_fScale;
			Time.s_fTime += Time.s_fDelta;
			Time.s_fReal += FrameTime;
			UpdateInput();

			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.m_bStarted && mb.m_bAwoken) { mb.m_bStarted = true; Messages.Call(mb, "Start", null, false); }
			CallAll("Update");

			foreach (var inv in s_Invokes.ToArray())
			{
				if (inv.time > Time.s_fTime || !s_Invokes.Contains(inv)) continue;
				s_Invokes.Remove(inv);
				if (!inv.mb) continue;
				if (inv.repeat >= 0) s_Invokes.Add((inv.mb, inv.name, inv.time + Math.Max(inv.repeat, 0.0001f), inv.repeat));
				Messages.Call(inv.mb, inv.name, null, false);
			}
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_bDone || !co.m_Owner || !co.m_Owner.gameObject.m_bActive) { co.m_bDone = true; s_Coroutines.Remove(co); continue; }
				if (Ready(co)) Advance(co);
				if (co.m_bDone) s_Coroutines.Remove(co);
			}

			Animation.StepAll(Time.s_fDelta);
			AudioSource.StepAll(Time.s_fDelta);
			ParticleEmitter.StepAll(Time.s_fDelta);
			// Rigidbodies advance once per frame with the frame's scaled delta, and no FixedUpdate
			// message is sent anywhere in this loop, while Unity runs physics and FixedUpdate in
			// steps of Time.fixedDeltaTime, zero or more times per frame.
			Rigidbody.StepAll(Time.s_fDelta);
			Physics.StepTriggers();
			CallAll("LateUpdate");

			GUI.BeginFrame();
			// OnGUI runs once per frame here, while Unity calls it several times per frame, once
			// for each GUI event such as layout, repaint and input.
			CallAll("OnGUI");
			GUI.EndFrame();

			foreach (var d in s_Destroys.ToArray())
				if (d.time <= Time.s_fTime) { s_Destroys.Remove(d); if (d.obj) DestroyNow(d.obj); }
			ProcessLoads();
			PlayerPrefs.Save();
		}

		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		// Sends a message to every script, as Unity does when the app is paused or quits.
		public static void SendToAll(string message, object value)
		{
			foreach (MonoBehaviour mb in Behaviours()) Messages.Call(mb, message, value, true);
			PlayerPrefs.Save();
		}

		//---------------------------- input
		private static bool s_bWantMouse, s_bHadMouse;
		private static Vector2 s_vWantMouse, s_vHadMouse;
		private static readonly List<KeyCode> s_PendingKeys = new List<KeyCode>();
		private static readonly List<KeyCode> s_ReleaseKeys = new List<KeyCode>();

		public static void SetMouse(Vector2 position, bool pressed) { s_vWantMouse = position; s_bWantMouse = pressed; }
		public static void PressKey(KeyCode key) { s_PendingKeys.Add(key); }
		public static void SetAcceleration(Vector3 a) { Input.s_vAcceleration = a; }
		public static void SetDeviceOrientation(DeviceOrientation o) { Input.s_eOrientation = o; }
		public static void ClickGui(string label) { GUI.PendingClick = label; }
		public static IEnumerable<KeyValuePair<string, object>> Prefs() { return PlayerPrefs.All(); }
		public static IList<string> GuiTexts { get { return GUI.FrameTexts; } }

		private static void UpdateInput()
		{
			Input.s_bMouseDown[0] = s_bWantMouse && !s_bHadMouse;
			Input.s_bMouseUp[0] = !s_bWantMouse && s_bHadMouse;
			Input.s_bMouse[0] = s_bWantMouse;
			Input.s_vMouse = new Vector3(s_vWantMouse.x, s_vWantMouse.y, 0);
			Input.s_Touches.Clear();
			if (s_bWantMouse || s_bHadMouse)
			{
				Vector2 delta = s_bHadMouse ? s_vWantMouse - s_vHadMouse : Vector2.zero;
				TouchPhase phase = !s_bHadMouse ? TouchPhase.Began : !s_bWantMouse ? TouchPhase.Ended : delta.sqrMagnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
				Input.s_Touches.Add(new Touch { fingerId = 0, position = s_vWantMouse, deltaPosition = delta, deltaTime = FrameTime, tapCount = 1, phase = phase });
			}
			s_bHadMouse = s_bWantMouse;
			s_vHadMouse = s_vWantMouse;

			Input.s_KeysDown.Clear();
			Input.s_KeysUp.Clear();
			foreach (KeyCode k in s_ReleaseKeys) { Input.s_Keys.Remove(k); Input.s_KeysUp.Add(k); }
			s_ReleaseKeys.Clear();
			foreach (KeyCode k in s_PendingKeys) { Input.s_Keys.Add(k); Input.s_KeysDown.Add(k); s_ReleaseKeys.Add(k); }
			s_PendingKeys.Clear();
		}

		//---------------------------- tests
		// Ends every object and clears the engine's state, so the next scene starts as a fresh program would.
		public static void Reset()
		{
			foreach (GameObject go in GameObject.s_All.ToArray()) if (go && go.transform.parent == null) DestroyNow(go);
			GameObject.s_All.Clear();
			s_Loads.Clear(); s_Destroys.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Deferred.Clear();
			s_nDefer = 0; s_nPrefab = 0;
			PlayerPrefs.Save(); PlayerPrefs.Forget();
			Time.s_fTime = Time.s_fDelta = Time.s_fReal = 0; Time.s_fScale = 1; Time.s_nFrame = 0;
			Random.seed = 1234;
			s_bWantMouse = s_bHadMouse = false; s_PendingKeys.Clear(); s_ReleaseKeys.Clear();
			Input.s_Keys.Clear(); Input.s_Touches.Clear();
			Input.s_vAcceleration = new Vector3(0, -1, 0); Input.s_eOrientation = DeviceOrientation.Portrait;
			Screen.orientation = ScreenOrientation.Portrait; Screen.s_nWidth = 320; Screen.s_nHeight = 480;
			GUI.PendingClick = null;
			Exceptions.Clear();
			QuitRequested = false;
			s_strLevelName = "";
		}
	}
}
