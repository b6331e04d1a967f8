/*
 * Shows a countdown as "00:SS" and stops ticking while the level is paused. Awake disables the
 * component, so Update does nothing until Enable is set to true. When the count reaches zero the
 * component disables itself again.
 */
using UnityEngine;

public class DialogTimer : TDialog 
{
	public TextMesh _TextMesh = null;
	
	private float m_fTimer = 0.0f;
	
	public bool Enable
	{
		get {return enabled;}
		set {enabled = value;}
	}
	
	public override void Awake ()
	{
		base.Awake();
		enabled = false;
	}
	
	void Update ()
	{
		if(Level.instance.StageState != Level.EGameState.PAUSE)
		{
			if(m_fTimer > 0.0f)
			{	
				m_fTimer -= Time.deltaTime;
				if(m_fTimer < 0.0f)
				{
					m_fTimer = 0.0f;
					enabled = false;
				}
				// Rounds up, so 2.3 seconds left shows "00:03"; a value of 100 or more gives three
				// digits.
				_TextMesh.text = "00:" + Mathf.CeilToInt(m_fTimer).ToString("D2");
			}
		}
	}
	
	public void SetTimer(float fSeconds)
	{
		// Truncates instead, so 2.7 shows "00:02" until the first tick rounds it up to "00:03".
		_TextMesh.text = "00:" + ((int)fSeconds).ToString("D2");
		m_fTimer = fSeconds ;
	}
}
