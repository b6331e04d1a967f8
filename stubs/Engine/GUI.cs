// Stand-in for Unity (UnityEngine): immediate-mode GUI (OnGUI): texts drawn in a frame are collected, and a
// button or toggle is hit when the driver clicked the control with that label.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object { }

	public sealed class GUISkin : ScriptableObject { }

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public class GUIContent
	{
		public GUIContent() : this("", "") { }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public string text { get; set; }
		public string tooltip { get; set; }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		private static GUISkin s_Skin;
		public static GUISkin skin { get { return s_Skin ? s_Skin : (s_Skin = new GUISkin { name = "GameSkin" }); } set { s_Skin = value; } }
		public static void DragWindow(Rect position) { }

		internal static List<string> FrameTexts = new List<string>();
		internal static string PendingClick;
		internal static bool ClickConsumed;

		internal static void BeginFrame() { FrameTexts = new List<string>(); ClickConsumed = false; }
		internal static void EndFrame() { PendingClick = null; }

		internal static void Text(string text) { if (!string.IsNullOrEmpty(text)) FrameTexts.Add(text); }
		// Records the control's label; true once when it is the one the driver clicked.
		internal static bool Hit(string text)
		{
			Text(text);
			if (PendingClick == null || text != PendingClick) return false;
			PendingClick = null;
			ClickConsumed = true;
			return true;
		}
	}

	// Layout is not computed (nothing is drawn); the controls record their texts and take clicks.
	public static class GUILayout
	{
		private static readonly GUILayoutOption s_Option = new GUILayoutOption();

		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			GUI.Text(text);
			func(id);
			return screenRect;
		}
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }
		public static GUILayoutOption Width(float width) { return s_Option; }
		public static GUILayoutOption Height(float height) { return s_Option; }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Text(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Hit(text); }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Hit(content.text); }
		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return GUI.Hit(content.text) ? !value : value; }
		public static string TextArea(string text, params GUILayoutOption[] options) { GUI.Text(text); return text; }
	}
}
