// Stand-in for Unity (UnityEngine): Time, Screen, Input, the iPhone APIs of Unity 3, Debug and the attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_fDelta, s_fTime, s_fReal, s_fScale = 1;
		internal static int s_nFrame;
		public static float deltaTime { get { return s_fDelta; } }
		public static float time { get { return s_fTime; } }
		public static int frameCount { get { return s_nFrame; } }
		public static float timeScale { get { return s_fScale; } set { s_fScale = Mathf.Max(0, value); } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
	public enum iPhoneScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public enum iPhoneTouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public static class Screen
	{
		/// <summary>
		/// The screen size starts at a fixed 320 by 480 and only changes when the orientation turns
		/// between portrait and landscape, while Unity reports the real size of the display or
		/// window.
		/// </summary>
		internal static int s_nWidth = 320, s_nHeight = 480;
		private static ScreenOrientation s_eOrientation = ScreenOrientation.Portrait;
		public static int width { get { return s_nWidth; } }
		public static int height { get { return s_nHeight; } }
		// Turning between portrait and landscape swaps the screen's width and height, as on the device.
		public static ScreenOrientation orientation
		{
			get { return s_eOrientation; }
			set
			{
				bool wasLandscape = s_eOrientation == ScreenOrientation.LandscapeLeft || s_eOrientation == ScreenOrientation.LandscapeRight;
				bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
				// Setting AutoRotation or Unknown is ignored, so the orientation and size stay as
				// they were, while Unity accepts AutoRotation and then lets the device turn the
				// screen within the autorotate flags.
				if (value != ScreenOrientation.AutoRotation && value != ScreenOrientation.Unknown)
				{
					if (wasLandscape != landscape) { int w = s_nWidth; s_nWidth = s_nHeight; s_nHeight = w; }
					s_eOrientation = value;
				}
			}
		}
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool fullScreen { get; set; } = true;
	}

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public int tapCount { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
	}

	// Input state set by the driver (StandInDriver) before each frame.
	public static class Input
	{
		internal static Vector3 s_vMouse;
		internal static bool[] s_bMouse = new bool[3], s_bMouseDown = new bool[3], s_bMouseUp = new bool[3];
		internal static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();
		internal static List<Touch> s_Touches = new List<Touch>();
		internal static Vector3 s_vAcceleration = new Vector3(0, -1, 0);
		internal static DeviceOrientation s_eOrientation = DeviceOrientation.Portrait;

		public static Vector3 mousePosition { get { return s_vMouse; } }
		public static bool GetMouseButton(int b) { return s_bMouse[b]; }
		public static bool GetMouseButtonDown(int b) { return s_bMouseDown[b]; }
		public static bool GetMouseButtonUp(int b) { return s_bMouseUp[b]; }
		public static bool GetKeyDown(KeyCode k) { return s_KeysDown.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return s_KeysUp.Contains(k); }
		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch[] touches { get { return s_Touches.ToArray(); } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
		public static Vector3 acceleration { get { return s_vAcceleration; } }
		public static DeviceOrientation deviceOrientation { get { return s_eOrientation; } }
	}

	public static class iPhoneInput
	{
		public static Vector3 acceleration { get { return Input.s_vAcceleration; } }
		public static DeviceOrientation orientation { get { return Input.s_eOrientation; } }
	}

	public static class iPhoneSettings
	{
		public static bool screenCanDarken { get; set; } = true;
		public static iPhoneScreenOrientation screenOrientation
		{
			get { return (iPhoneScreenOrientation)Screen.orientation; }
			set { Screen.orientation = (ScreenOrientation)value; }
		}
	}

	public static class Debug
	{
		public static void Log(object message) { StandInDriver.Print(Text(message)); }
		/// <summary>
		/// The context object is ignored, which leaves the printed text as Unity gives it, since
		/// Unity uses the context only to point the editor's Console at that object.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { StandInDriver.Print("Warning: " + Text(message)); }
		public static void LogError(object message) { StandInDriver.Print("Error: " + Text(message)); }
		private static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}

	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type t) { m_Type0 = t; }
	}
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
