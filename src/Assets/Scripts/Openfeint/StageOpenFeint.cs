/*
 * Queues leaderboard, achievement and dashboard requests as pipe-separated strings and hands them
 * out one per frame by writing the oldest into the "OFCommand" secure preference from LateUpdate.
 * The first public call lazily creates a persistent GameObject that carries this component, along
 * with the static queue. In the editor, requests are only logged and nothing is queued.
 */
using System.Collections;
using UnityEngine;

public class StageOpenFeint : MonoBehaviour {
	static Queue m_commands;
	
	static bool m_initialized = false;
	
	static void Initialize() {
		if(m_initialized) {
			return;
		}
		m_initialized = true;
		
		// Crea il GameObject che gestirà i comandi
		GameObject go = new GameObject("OpenFeint");
		go.AddComponent<StageOpenFeint>();
		GameObject.DontDestroyOnLoad(go);
		
		m_commands = new Queue();
	}
	
	public static void SubmitHighscore(int score, int leaderboardID, string displayText) {
		// Inizializza se neccesario
		if(!m_initialized) {
			Initialize();
		}
		
		if(!Application.isEditor) {
			// The fields go out as score, display text, then leaderboard id, which is not the
			// parameter order.
			m_commands.Enqueue(string.Format("SubmitHighScore|{0}|{1}|{2}", score, displayText, leaderboardID));
		} else {
			Debug.Log(string.Format("[OpenFeint] SubmitHighscore({0}, {1}, {2})", score, leaderboardID, displayText));
		}
	}
	
	public static void UnlockAchievement(int achievementID) {
		// Inizializza se neccesario
		if(!m_initialized) {
			Initialize();
		}
		
		if(!Application.isEditor) {
			m_commands.Enqueue(string.Format("UnlockAchievement|{0}", achievementID));
		} else {
			Debug.Log(string.Format("[OpenFeint] UnlockAchievement({0})", achievementID));
		}
	}
	
	public static void LaunchDashboard() {
		// Inizializza se neccesario
		if(!m_initialized) {
			Initialize();
		}
		
		if(!Application.isEditor) {
			m_commands.Enqueue("LaunchDashboard|0");
		} else {
			Debug.Log("[OpenFeint] LaunchDashboard()");
		}
	}
	
	void LateUpdate() {
		if(m_commands.Count > 0) {
			// Only one command is written per frame, so a burst of calls is delivered over several
			// consecutive frames.
			SecurePrefs.SetString("OFCommand", (string)m_commands.Dequeue());
		}
	}
}
