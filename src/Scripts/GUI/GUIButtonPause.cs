/*
 * Pause button placed 25 units in from the top-right corner. A click while unlocked, in
 * MODE_NORMAL and with the renderer shown opens the pause menu through Level and GUICamera. It
 * also resets LogicManager.speedUp to 1, plays a sound and raises EventButtonPressed. An
 * application pause during normal play runs the same click path.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/GUIButtonPause")]
public class GUIButtonPause : MonoBehaviour 
{
	private MeshRenderer m_COMeshObj;
	private AudioSource m_COAudio;
	public delegate void delegateVoid();
	public static event delegateVoid EventButtonPressed;
	
	private bool m_bLocked = false;
	public bool Locked
	{
		set
		{
			m_bLocked = value;
		}
		get { return m_bLocked; }
	}
	
	void Awake()
	{
		m_COMeshObj = GetComponent<MeshRenderer>();
		m_COAudio = GetComponent<AudioSource>();
	}
	
	void Start()
	{
		Vector3 vPos = transform.position;
			
		vPos.x = GUICamera.instance.RTWordToScreenPos.x - 25.0f;
		vPos.y = GUICamera.instance.RTWordToScreenPos.y - 25.0f;
			
		transform.position = vPos;
	}

	public void EvClick()
	{
		// Hiding the renderer with HideButton also blocks clicks, because of this check.
		if(m_bLocked == false && Level.instance.StageState == Level.EGameState.MODE_NORMAL && m_COMeshObj.enabled == true)
		{
			Level.instance.EnablePauseMenu(true);
			GUICamera.instance.ShowPauseMenu(true);
			// Speed returns to normal while paused. Listeners such as the fast-forward button
			// reset their icon on EventButtonPressed.
			LogicManager.speedUp = 1;
			m_COAudio.Play();
			
			if(EventButtonPressed != null)
			{
				EventButtonPressed();
			}

		}
	}
	
	void HideButton()
	{
		m_COMeshObj.enabled = false;
	}
	
	void ShowButton()
	{
		m_COMeshObj.enabled = true;
	}

	void OnApplicationPause(bool bPause)
	{
		// Level.instance is checked because an application pause can arrive when no level exists.
		if(bPause == true && Level.instance != null)
		{
			if(Level.instance.StageState == Level.EGameState.MODE_NORMAL)
				EvClick();
		}
	}
}
