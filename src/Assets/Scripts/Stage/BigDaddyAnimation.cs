/*
 * Plays the object's legacy Animation clips as four clip sequences, one per state: entering,
 * emitting, leaving and happy. Awake builds the sequences from the component's clip list. An on*
 * call switches the state and starts that state's sequence, and Update then advances only the
 * active sequence each frame. CIdleSequenceDataBigDaddy holds a list of clip indices with speeds
 * and a cursor. It turns each index into a clip name through the owner's m_strAnimName.
 */
using UnityEngine;
using System.Collections.Generic;

public class CIdleSequenceDataBigDaddy
{
	const float m_fAnimCrossFadeTime = 0.5f; //sekundy crossfade

	int m_nCurrentAnim = 0;

	GameObject m_GOAnim;
	BigDaddyAnimation m_COAnim;
	/// <summary>
	/// Entries in play order; the same clip may appear many times in a row.
	/// </summary>
	List<CAnimData> m_vAnimSequance = new List<CAnimData>();
	
	/// <summary>
	/// Speed saved by Pause(true) and restored by Pause(false). It starts at 1, so unpausing
	/// without an earlier pause sets the speed to 1.
	/// </summary>
	float m_fPauseSpeed = 1f;

	public CIdleSequenceDataBigDaddy(GameObject go, BigDaddyAnimation co)
	{
		m_GOAnim = go;
		m_COAnim = co;
	}

	public void AddAnim(CAnimData animData)
	{
		m_vAnimSequance.Add(animData);
	}

	/// <summary>
	/// Starts the entry at the cursor without resetting it, so after Restart it begins at entry 0.
	/// An empty list plays nothing.
	/// </summary>
	public void StartSequance()
	{
		if (m_vAnimSequance.Count > 0)
		{
			InitAnim(m_nCurrentAnim);
		}
	}

	void InitAnim(int nIndex)
	{
		// Rewinding first makes a clip start again from its beginning even when the previous entry
		// used the same clip, as the repeated entries do. A speed of 0 or less keeps the clip's
		// current speed.
		m_GOAnim.animation.Rewind(m_COAnim.m_strAnimName[m_vAnimSequance[nIndex].m_nAnimIndex]);
		if (m_vAnimSequance[nIndex].m_fAnimSpeed > 0)
		{
			m_GOAnim.animation[m_COAnim.m_strAnimName[m_vAnimSequance[nIndex].m_nAnimIndex]].speed = m_vAnimSequance[nIndex].m_fAnimSpeed;
		}
		m_GOAnim.animation.CrossFade(m_COAnim.m_strAnimName[m_vAnimSequance[nIndex].m_nAnimIndex], m_fAnimCrossFadeTime);
	}

	public float NormalizedTime
	{
		get {
			return m_GOAnim.animation[m_COAnim.m_strAnimName[m_vAnimSequance[m_nCurrentAnim].m_nAnimIndex]].normalizedTime;
		}
		set {
			m_GOAnim.animation[m_COAnim.m_strAnimName[m_vAnimSequance[m_nCurrentAnim].m_nAnimIndex]].normalizedTime = value;
		}
	}

	public void Pause(bool bPause)
	{
		if (bPause)
		{
			m_fPauseSpeed = m_GOAnim.animation[m_COAnim.m_strAnimName[m_vAnimSequance[m_nCurrentAnim].m_nAnimIndex]].speed;
			m_GOAnim.animation[m_COAnim.m_strAnimName[m_vAnimSequance[m_nCurrentAnim].m_nAnimIndex]].speed = 0;
		}
		else
		{
			m_GOAnim.animation[m_COAnim.m_strAnimName[m_vAnimSequance[m_nCurrentAnim].m_nAnimIndex]].speed = m_fPauseSpeed;
		}
	}

	/// <summary>
	/// Needs a non-empty list. When the current clip's normalized time reaches 1, the cursor moves
	/// on and the next entry starts. Past the last entry it wraps to 0, starts that entry again and
	/// returns true. For example, with two entries: entry 0 ends, entry 1 starts and it returns
	/// false; entry 1 ends, entry 0 starts and it returns true.
	/// </summary>
	public bool UpdateSequance()
	{
		if (m_GOAnim.animation[m_COAnim.m_strAnimName[m_vAnimSequance[m_nCurrentAnim].m_nAnimIndex]].normalizedTime >= 1.0f)
		{
			m_nCurrentAnim++;
			if (m_nCurrentAnim >= m_vAnimSequance.Count)
			{
				m_nCurrentAnim = 0;
				InitAnim(m_nCurrentAnim);
				return true;
			}
			else 
			{
				InitAnim(m_nCurrentAnim);
			}
		}
		return false;
	}

	public void Clean()
	{
		m_vAnimSequance.Clear();
	}

	public void Restart()
	{
		// Only resets the cursor; nothing plays until StartSequance.
		m_nCurrentAnim = 0;
	}

	public void EnableAnim(bool bAnim)
	{
		m_GOAnim.animation.enabled = bAnim;
	}
}

[AddComponentMenu("Scripts/Animation/BigDaddyAnimation")]
public class BigDaddyAnimation : MonoBehaviour
{
	enum EAnimationState
	{
		STATE_NOT_ACTIVE = -1,
		STATE_ENTERING = 0,
		STATE_EMITTING = 1,
		STATE_LEAVING = 2,
		STATE_HAPPY = 3
	};

	CIdleSequenceDataBigDaddy AnimsEntering;
	CIdleSequenceDataBigDaddy AnimsEmitting;
	CIdleSequenceDataBigDaddy AnimsLeaving;
	CIdleSequenceDataBigDaddy AnimsHappy;

	/// <summary>
	/// Update does nothing while the state is NOT_ACTIVE; only the on* methods move it out of that
	/// state.
	/// </summary>
	EAnimationState m_eAnimationState = EAnimationState.STATE_NOT_ACTIVE;

	/// <summary>
	/// Filled in Awake in the order the Animation component lists its states. CAnimData indices
	/// point into this list.
	/// </summary>
	public List<string> m_strAnimName = new List<string>();

	void InitAnimations()
	{
		//sekwencje warunkow
		//entering
		AddAnimToSequance(AnimsEntering,	0, 1.05f, 1);

		//emitting
		AddAnimToSequance(AnimsEmitting,	1,		0.9f, 1);
		// Adds 100 identical entries, so the emitting sequence holds 101 and reports a full loop
		// only after all of them have played.
		AddAnimToSequance(AnimsEmitting,	2,	0.6f, 100);
		//leaving
		AddAnimToSequance(AnimsLeaving,		4, 1.5f, 1);
		AddAnimToSequance(AnimsLeaving,		5, 1.5f, 100);
		//happy
		AddAnimToSequance(AnimsHappy,		6, 1.5f, 1);
		AddAnimToSequance(AnimsHappy,		7, 1.5f, 100);
	}

	void Awake()
	{
		AnimsEntering	= new CIdleSequenceDataBigDaddy(gameObject, this);
		AnimsEmitting	= new CIdleSequenceDataBigDaddy(gameObject, this);
		AnimsLeaving	= new CIdleSequenceDataBigDaddy(gameObject, this);
		AnimsHappy		= new CIdleSequenceDataBigDaddy(gameObject, this);

		// The sequences must already exist before InitAnimations adds to them, and these names
		// must be filled before any sequence plays, because clip indices are resolved through
		// them.
		foreach (AnimationState state in animation) 
		{
			m_strAnimName.Add(state.name);
		}

		InitAnimations();
	}

	void Update()
	{
		switch (m_eAnimationState)
		{
		case EAnimationState.STATE_ENTERING:
			UpdateEntering();
			break;

		case EAnimationState.STATE_EMITTING:
			UpdateEmitting();
			break;

		case EAnimationState.STATE_LEAVING:
			UpdateLeaving();
			break;

		case EAnimationState.STATE_HAPPY:
			UpdateHeappy();
			break;

		case EAnimationState.STATE_NOT_ACTIVE:
			break;
		default: Debug.LogError("Nieznany stan animacji = " + m_eAnimationState.ToString());
			break;
		}
	}

	public void onEntering()
	{
		// Calling again while already in this state does nothing, so repeated calls don't restart
		// the sequence; the other on* methods behave the same way.
		if (m_eAnimationState != EAnimationState.STATE_ENTERING)
		{
			m_eAnimationState = EAnimationState.STATE_ENTERING;
			AnimsEntering.StartSequance();
		}
	}
	void UpdateEntering()
	{
		AnimsEntering.UpdateSequance();
	}

	public float GetNormalizedTime()
	{
		// Reads the entering sequence's current clip, whatever the active state is.
		return AnimsEntering.NormalizedTime;
	}

	public void onEmitting()
	{
		if (m_eAnimationState != EAnimationState.STATE_EMITTING)
		{
			m_eAnimationState = EAnimationState.STATE_EMITTING; 
			AnimsEmitting.StartSequance();
		}
	}
	void UpdateEmitting()
	{
		AnimsEmitting.UpdateSequance();
	}

	public void onLeaving()
	{
		if (m_eAnimationState != EAnimationState.STATE_LEAVING)
		{
			m_eAnimationState = EAnimationState.STATE_LEAVING; 
			AnimsLeaving.StartSequance();
		}
	}
	void UpdateLeaving()
	{
		AnimsLeaving.UpdateSequance();
	}

	public void onHeappy()
	{
		if (m_eAnimationState != EAnimationState.STATE_HAPPY)
		{
			m_eAnimationState = EAnimationState.STATE_HAPPY; 
			AnimsHappy.StartSequance();
		}
	}
	void UpdateHeappy()
	{
		AnimsHappy.UpdateSequance();
	}


	public void onNotActive()
	{
		if (m_eAnimationState != EAnimationState.STATE_NOT_ACTIVE)
		{
			m_eAnimationState = EAnimationState.STATE_NOT_ACTIVE; 
			animation.Stop();
		}
	}

	public void Restart()
	{
		// Leaves the state NOT_ACTIVE with every cursor at 0, so the next on* call starts from the
		// first entry.
		m_eAnimationState = EAnimationState.STATE_NOT_ACTIVE;
		animation.Stop();

		AnimsEntering.Restart();
		AnimsEmitting.Restart();
		AnimsLeaving.Restart();
		AnimsHappy.Restart();

	}

	void AddAnimToSequance(CIdleSequenceDataBigDaddy animSequance, int animIndex, float speed, int nNumAnim)
	{
		// An index at or beyond the clip count is logged and nothing is added.
		if (animation.GetClipCount() > animIndex)
		{
			for (int i = 0; i < nNumAnim; i++)
			{
				animSequance.AddAnim(new CAnimData(animIndex,speed));
			}
		}
		else
		{
			Debug.LogError(gameObject.name + " - numer animacji przekroczyl index. Wybrano animacje nr " + animIndex.ToString() + " ,a jest animacji " + animation.GetClipCount()); 
		}
	}
	public void EnableAnimation(bool bEnable)
	{
		// All four sequences were built on this same GameObject, so these calls set one shared
		// enabled flag.
		AnimsEntering.EnableAnim(bEnable);
		AnimsEmitting.EnableAnim(bEnable);
		AnimsLeaving.EnableAnim(bEnable);
		AnimsHappy.EnableAnim(bEnable);
	}

	//HAX: zatlacane dzwiekami
	public void PlaySfxLeftLeg()
	{
	}

	public void PlaySfxRightLeg()
	{
	}

	public void PlaySfxBossLeftLeg()
	{
		SoundManager.instance.PlaySound (SoundManager.ESoundID.BOSS_LEFT_LEG);
	}
	
	public void PlaySfxBossRightLeg()
	{
		SoundManager.instance.PlaySound (SoundManager.ESoundID.BOSS_RIGHT_LEG);
	}
	//end of HAX

	//Debug
	public float AnimWalkNormalizedTime
	{
		get 
		{
			return AnimsEntering.NormalizedTime;
		}
		set 
		{
			AnimsEntering.NormalizedTime = value;
		}
	}
	
	public void PauseAnim(bool bPause)
	{
		// Only the active state's sequence is paused; in NOT_ACTIVE the call does nothing.
		switch (m_eAnimationState)
		{
		case EAnimationState.STATE_ENTERING:
			AnimsEntering.Pause(bPause);
			break;
			
		case EAnimationState.STATE_EMITTING:
			AnimsEmitting.Pause(bPause);
			break;
			
		case EAnimationState.STATE_LEAVING:
			AnimsLeaving.Pause(bPause);
			break;
			
		case EAnimationState.STATE_HAPPY:
			AnimsHappy.Pause(bPause);
			break;
			
		case EAnimationState.STATE_NOT_ACTIVE:
			break;
			
		default: Debug.LogError("Nieznany stan animacji = " + m_eAnimationState.ToString());
			break;
		}
	}
}
