/*
 * Makes a decoration react to a left click on its own collider during normal play by running the
 * effects its fields turn on: audio, animation, particles, a message to its own object and a
 * SoundManager sample. Update raycasts each click against this collider only and then calls
 * ActivateDeco. ActivateDeco also records each _ID once in SecurePrefs toward an achievement.
 */
using UnityEngine;

[RequireComponent (typeof (Collider))]

public class InteractiveDecoStarter : MonoBehaviour {
	
	public bool	    _PlayAudio;
	public bool	    _PlayAnimation;
	public int	    _EmitParticles;
	public string   _Message;
	public bool	  	_UseSoundManager;
	public SoundManager.ESoundID	_SoundManagerSampleID;
	public int _ID = 0;
	
	//==================
	public float _FreezeTime		= 1.0f;
	
	private float _MinNextTime = 0.0f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	  if(Level.instance.StageState == Level.EGameState.MODE_NORMAL)	
		{
			//==================
			// Detect mouse down
		  	if(Input.GetMouseButtonDown(0) &&  Time.time > _MinNextTime)
		  	{
		    
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
						
				if (collider.Raycast(ray, out hit, Mathf.Infinity))
				{
		  		
					// Ignores further clicks for _FreezeTime seconds after each hit.
					_MinNextTime = Time.time + _FreezeTime;

		  		ActivateDeco();
				}
			}
			//==================
	  	}
	}
		
	public void ActivateDeco()
	{
				
		if (_PlayAudio)
		{
			audio.Play();
		}

		
		if (_PlayAnimation)
		{
			animation.Play();
		}
		
		if (_EmitParticles>0)
		{
			particleEmitter.Emit(_EmitParticles);
		}
		
		if (_Message != string.Empty)
		{
			gameObject.SendMessage(_Message, SendMessageOptions.DontRequireReceiver);
		}
		
		if (_UseSoundManager)
		{
			SoundManager.instance.PlaySound(_SoundManagerSampleID);
		}
		
		//==================
		// Freeze if it is required
		if (_FreezeTime == 0.0f)
		{
			// A zero freeze time makes the deco one-shot. Disabling the component stops Update,
			// but ActivateDeco can still be called directly.
			enabled = false;			
		}		
		//==================
		
		
		if(SecurePrefs.GetInt("SGOSecret" + _ID, 0) == 0)
		{
			// The per-ID flag means repeat clicks on the same deco count only once. The
			// achievement fires only on the call that brings the shared count to exactly 10.
			SecurePrefs.SetInt("SGOSecret" + _ID, 1);
			int n = SecurePrefs.GetInt("SGOSecretPressed", 0) + 1;
			SecurePrefs.SetInt("SGOSecretPressed", n);	
					
			if(n == 10)
			{
				JDAchievements.instance.EvFoundAllSecrets();
			}
		}
	}
}
