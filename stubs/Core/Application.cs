// Stand-in for Unity (UnityEngine): Application (scene loading through the driver's scene builders) and PlayerPrefs (kept in a file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		/// <summary>
		/// The platform is always IPhonePlayer and isEditor always false here, whatever machine
		/// runs it; Unity reports where the game really runs.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isLoadingLevel { get { return StandInDriver.IsLoading; } }
		/// <summary>
		/// Always reports a local network connection; Unity reports the device's actual state.
		/// </summary>
		public static NetworkReachability internetReachability { get; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		// The device's app bundle: <data folder>/Game.app/Data, so that the app's Documents folder is <data folder>/Documents.
		public static string dataPath { get { return Path.Combine(StandInDriver.DataFolder, "Game.app", "Data"); } }

		public static void LoadLevel(string name) { StandInDriver.RequestLoad(name, false); }
		public static AsyncOperation LoadLevelAsync(string name) { return StandInDriver.RequestLoad(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return StandInDriver.RequestLoad(name, true); }
		public static void Quit() { StandInDriver.Print("Application.Quit"); StandInDriver.QuitRequested = true; }
		/// <summary>
		/// Only prints the URL; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { StandInDriver.Print("Application.OpenURL " + url); }
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_Values;
		private static string s_strFile;
		internal static bool s_bDirty;

		private static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(StandInDriver.DataFolder, "PlayerPrefs.txt");
				if (s_Values == null || s_strFile != file) { s_strFile = file; s_Values = Read(file); }
				return s_Values;
			}
		}
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) s_bDirty = true; }
		public static void DeleteAll() { Values.Clear(); s_bDirty = true; }
		public static void Save()
		{
			if (s_Values == null || !s_bDirty) return;
			Directory.CreateDirectory(Path.GetDirectoryName(s_strFile));
			StringBuilder sb = new StringBuilder();
			List<string> keys = new List<string>(s_Values.Keys);
			keys.Sort(StringComparer.Ordinal);
			foreach (string k in keys)
			{
				object v = s_Values[k];
				string type = v is int ? "int" : v is float ? "float" : "string";
				string text = v is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(k)).Append('\t').Append(Escape(text)).Append('\n');
			}
			File.WriteAllText(s_strFile, sb.ToString());
			s_bDirty = false;
		}
		internal static IEnumerable<KeyValuePair<string, object>> All()
		{
			List<string> keys = new List<string>(Values.Keys);
			keys.Sort(StringComparer.Ordinal);
			foreach (string k in keys) yield return new KeyValuePair<string, object>(k, s_Values[k]);
		}
		internal static void Forget() { s_Values = null; }

		private static void Set(string key, object value) { Values[key] = value; s_bDirty = true; }
		private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c); }
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}
		private static Dictionary<string, object> Read(string file)
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			if (!File.Exists(file)) return d;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), text = Unescape(p[2]);
				d[key] = p[0] == "int" ? int.Parse(text, CultureInfo.InvariantCulture)
					: p[0] == "float" ? (object)float.Parse(text, CultureInfo.InvariantCulture) : text;
			}
			return d;
		}
	}
}
