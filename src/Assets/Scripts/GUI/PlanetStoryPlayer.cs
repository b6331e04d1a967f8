/*
 * Shows story prefabs one at a time, first in first out, and turns off game input while any story
 * is on screen. AddStory instantiates a story under this object; when idle it starts the fade-in
 * at once, otherwise it queues the story. The story's animation events call EvAnimEndScaleIn to
 * enter ACTIVE, where Update waits for a mouse click to start the fade-out. EvAnimEndScaleOut
 * destroys the story, then either starts the next queued one or returns to HIDE, turns input back
 * on and raises EventEndStory.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PlanetStoryPlayer : MonoBehaviour {
		
	private enum 	EState						{HIDE, SCALE_IN, ACTIVE, SCALE_OUT};

	/// <summary>
	/// Raised when the queue is empty after a story's fade-out ends.
	/// </summary>
	public static 	System.Action				EventEndStory;
 	public  static 	PlanetStoryPlayer 			instance;
 	public 			float 						_TimeScaleInOut		= 0.5f;
 	public 			AudioSource					_SfxStoryShow;
 	public 			AudioSource					_SfxStoryHide;
 	public 			AudioSource					_SfxStoryClick;
 	
 	
 	private 		GameObject					m_GOCurrentStory;
 	private 		List<GameObject>			m_vStoryQueue		= new List<GameObject>();
 	private 		float 						m_fTimer; 	
 	private 		EState						m_eState ;
 	private 		Vector3						m_vInitScale;
	
	void Awake()
	{
		if( instance != null)
		{
			Debug.LogError("Juz jest instancja PlanetStoryPlayer !!!!"); 
		}
		// After the error is logged, the later instance still replaces the earlier one.
		instance 		= this;
	}
	
	void Update()
	{
		switch(m_eState)
		{
		case EState.HIDE:
			break;
		
		case EState.SCALE_IN:
			break;
			
		case EState.SCALE_OUT:
			break;
			
		case EState.ACTIVE:
			UpdateShow();
			break;

		}
	}

	/// <summary>
	/// With _TimeScaleInOut 0.5, the story is at half its captured scale after 0.25 s. The timer is
	/// clamped at full scale when ACTIVE is entered.
	/// </summary>
	void UpdateScaleIn()
	{
		m_fTimer += Time.deltaTime;
		
		if(m_fTimer >= _TimeScaleInOut)
		{
			m_eState = EState.ACTIVE;
			m_fTimer = _TimeScaleInOut;
		}
		
		m_GOCurrentStory.transform.localScale = m_vInitScale * (m_fTimer / _TimeScaleInOut);
	}
//---------------------------------------------	
	void UpdateScaleOut()
	{
		// This runs the fade-in in reverse, from full scale down to zero, and then moves to the
		// next queued story or back to HIDE.
		m_fTimer -= Time.deltaTime;
		
		if(m_fTimer <= 0 )
		{			
			m_GOCurrentStory.transform.localScale = Vector3.zero;
			
			Destroy(m_GOCurrentStory);
			m_fTimer = 0;
			
			if(m_vStoryQueue.Count > 0)
			{			
				InitNextStory();
			}
			else
			{
				m_eState = EState.HIDE;	
				GameInput.IsActive = true;
				
				StageSelector.instance.EvEndStory();
				
			}
			
		}
		else
		{
			m_GOCurrentStory.transform.localScale = m_vInitScale * (m_fTimer / _TimeScaleInOut);
		}
	}
//---------------------------------------------	
	void UpdateShow()
	{
		if( Input.GetMouseButtonDown(0) )
		{
			m_eState = EState.SCALE_OUT;
			m_fTimer = _TimeScaleInOut;
			m_GOCurrentStory.animation.Play("PlanetStoryFadeOut");
			
			_SfxStoryClick.Play();
			_SfxStoryHide.Play();
		}		
	}
//---------------------------------------------	
	void InitNextStory()
	{
		if(m_vStoryQueue.Count > 0)
		{		
			m_GOCurrentStory 		= m_vStoryQueue[0];
			m_vStoryQueue.RemoveAt(0);
			
			// The scale is captured before the fade-in, so the scaling math has a full-size
			// reference.
			m_vInitScale 			= m_GOCurrentStory.transform.localScale;	
			
			m_eState 				= EState.SCALE_IN;	
			
			m_GOCurrentStory.animation.Play("PlanetStoryFadeIn");
			
			_SfxStoryShow.Play();
			
		}
	}
	
	//Func
//---------------------------------------------		
	public void AddStory(GameObject goStory)
	{		
		GameObject go 		= Instantiate(goStory, transform.position, Quaternion.identity) as GameObject;
		go.transform.parent = transform;	
		
		if( m_eState == EState.HIDE)
		{	
			m_GOCurrentStory 		= go;
			m_vInitScale 			= m_GOCurrentStory.transform.localScale;
			m_GOCurrentStory.animation.Play("PlanetStoryFadeIn");
			
			_SfxStoryShow.Play();
			
			// Input stays off until the last queued story has faded out.
			GameInput.IsActive 		= false;
			m_eState 				= EState.SCALE_IN;
		}
		else
		{
			m_vStoryQueue.Add(go);	
		}
	}
	
	//Message handlers
//---------------------------------------------	
	public void EvAnimEndScaleIn()
	{
		m_eState = EState.ACTIVE;
	}
//---------------------------------------------	
	public void EvAnimEndScaleOut()
	{
		Destroy(m_GOCurrentStory);
		if(m_vStoryQueue.Count > 0)
		{			
			InitNextStory();
		}
		else
		{
			m_eState = EState.HIDE;	
			GameInput.IsActive = true;
			
			if(EventEndStory != null)
			{
				EventEndStory();
			}
		}
	}
//---------------------------------------------
	
}
