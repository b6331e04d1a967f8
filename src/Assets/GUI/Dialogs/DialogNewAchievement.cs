/*
 * Shows one achievement page each time the static JDAchievements award event fires. Awards that
 * arrive while a page is showing, or while others are waiting, are queued in order. When a page is
 * active, Update hides it after _ActiveTime seconds. When the hide finishes, EvEndHiding shows the
 * next queued id, or deactivates the dialog once the queue is empty. A sound plays each time a
 * page finishes showing.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogNewAchievement : TDialog 
{
	public float _ActiveTime = 2.0f;
	public AudioSource      _SfxAchUnlocked = null;
	
	public GameObject _Pages;
	public GameObject[] _Achievements;
	private float m_fTimer = 0.0f;
	
	/// <summary>
	/// FIFO queue of ids waiting to be shown; EvEndHiding takes entries from the front.
	/// </summary>
	private List<string> m_vUnlockedAch = new List<string>();
	
	public override void Awake()
	{
		base.Awake();
		JDAchievements.EventAchievementAwarded += EvAchAwarded;
	}

	void Update ()
	{
		if(IsActive)
		{
			m_fTimer += Time.deltaTime;
			if(m_fTimer >=  _ActiveTime)
			{
				m_fTimer = 0.0f;
				Visible = false;
			}
		}
	}
	
	protected void EvAchAwarded(string strId)
	{
		// A new award is shown at once only if nothing is on screen and nothing is queued, so
		// awards keep their arrival order.
		if(!Visible
			&& m_vUnlockedAch.Count == 0)
		{
			// Visible is set before SetAch, so any reactivation it causes happens before the
			// non-matching pages are switched off.
			Visible = true;
			SetAch(strId);
		}
		else
		{
			m_vUnlockedAch.Add(strId);
		}
	}
	
	protected void SetAch(string strId)
	{	
		// Only deactivates pages whose object name differs from the id and never activates the
		// matching one, so page names must equal the achievement ids.
		for(int i = 0; i < _Achievements.Length; ++i)
		{
			if(_Achievements[i].name != strId)
			{
				_Achievements[i].SetActiveRecursively(false);
			}
		}
	}

	public override void EvEndShowing ()
	{
		base.EvEndShowing();
		_SfxAchUnlocked.Play();
	}

	public override void EvEndHiding ()
	{
		base.EvEndHiding();
		if(m_vUnlockedAch.Count > 0)
		{
			Visible = true;
			SetAch(m_vUnlockedAch[0]);
			m_vUnlockedAch.RemoveAt(0);
		}
		else
		{
			gameObject.SetActiveRecursively(false);
		}
	}

	public override void OnDestroy ()
	{
		base.OnDestroy();
		JDAchievements.EventAchievementAwarded -= EvAchAwarded;
	}
	
	[ContextMenu("Init")]
	public void Init()
	{
		// Fills _Achievements from the children of _Pages in child order.
		_Achievements = new GameObject[_Pages.transform.childCount];
		for(int i = 0; i < _Achievements.Length; ++i)
		{
			_Achievements[i] = _Pages.transform.GetChild(i).gameObject;
		}
	}
}
