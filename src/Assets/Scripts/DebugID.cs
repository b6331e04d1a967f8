/*
 * Static logging helpers backed by a single DebugID component in the scene. Log and LogFormat
 * write to Debug.Log, while GUILog and GUILogFormat append the text to the component's message
 * list. GUILog and Log put a space after each argument. LogCallback subscriptions are forwarded to
 * the component's private event.
 */
using UnityEngine;
using System.Collections;
using System.Text;

[AddComponentMenu("Util/DebugID")]
public class DebugID : MonoBehaviour
{
	static DebugID s_Instance = null;
	
	ArrayList m_Messages = new ArrayList();
	
	
	#region public static:
	public static event GetStringDelegate LogCallback
	{
		add
		{
			Instance.m_LogCallbacks += value;
		}
		remove
		{
			Instance.m_LogCallbacks -= value;
		}
	}
	#endregion
	
	private event GetStringDelegate m_LogCallbacks;
	private static DebugID Instance
	{
		get
		{
			// Found once with FindObjectOfType and then cached. Any GUILog call or LogCallback
			// subscription throws InvalidOperationException when the scene has no DebugID.
			if (s_Instance == null)
			{
				s_Instance = (DebugID) FindObjectOfType(typeof(DebugID));
				if (s_Instance == null)
				{
					throw new System.InvalidOperationException("Nie ma na scenie odpowiedniego obiektu!");
				}
			}
			return s_Instance;
		}
	}
	
	public static void GUILog(params object[] data)
	{
		StringBuilder b = new StringBuilder();
		foreach(object o in data)
		{
			b.Append(o).Append(" ");
		}
		Instance.m_Messages.Add(b.ToString());
	}
	public static void GUILogFormat(string format, params object[] data)
	{
		string s = string.Format(format, data);
		Instance.m_Messages.Add(s);
	}
	
	public static void Log(params object[] data)
	{
		StringBuilder b = new StringBuilder();
		foreach(object o in data)
		{
			b.Append(o).Append(" ");
		}
		Debug.Log(b);
	}
	public static void LogFormat(string format, params object[] data)
	{
		string s = string.Format(format, data);
		Debug.Log(s);
	}
	
}// end of class DebugID
