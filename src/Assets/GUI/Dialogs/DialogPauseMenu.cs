/*
 * Pause menu that sends each button press to a static event, plays that button's sound, and for
 * Quit and Restart first asks for confirmation. The "MusicEnabled" preference holds one of three
 * values. At 1 both "no music" and "no sound" icons are hidden, at 0 only the no-music icon shows,
 * and at -1 both show. EvButtonMusic moves the preference through these values, and the order
 * changes when a boss is on stage. Awake also removes the last entry of _Buttons and destroys that
 * button's object.
 */
using UnityEngine;

public class DialogPauseMenu : TDialog 
{
	public delegate void delegateButtonPressed();
	
	public static event delegateButtonPressed EventBtnResumePressed = null;
	public static event delegateButtonPressed EventBtnQuitPressed = null;
	public static event delegateButtonPressed EventBtnRestartPressed = null;
	public static event delegateButtonPressed EventBtnMusicPressed = null;
	
	public AudioSource _SfxBtnResumePressed = null; 
	public AudioSource _SfxBtnQuitPressed = null; 
	public AudioSource _SfxBtnRestartPressed = null; 
	
	public AudioSource _SfxBtnMusicPressed = null; 
	public MeshRenderer _BtnNoMusicRenderer = null;
	public MeshRenderer _BtnNoSoundRenderer = null;
	
    public override void Awake()
    {
        base.Awake();
		// A preference value other than -1, 0 or 1 leaves both renderers in their current state.
		int iConfigMusic = PlayerPrefs.GetInt("MusicEnabled", 1);
		switch(iConfigMusic)
		{
		case -1:
			_BtnNoMusicRenderer.enabled = true;
			_BtnNoSoundRenderer.enabled = true;
			break;
		case 0:
			_BtnNoMusicRenderer.enabled = true;
			_BtnNoSoundRenderer.enabled = false;
			break;
		case 1:
			_BtnNoMusicRenderer.enabled = false;
			_BtnNoSoundRenderer.enabled = false;
			break;
		}
		
		// Keeps every button but the last: with 5 colliders the first 4 stay clickable and the
		// fifth button's object is destroyed; _Buttons must hold at least one entry or the array
		// size is negative.
		Collider[] Col = new Collider[_Buttons.Length -1];
		for(int i = 0; i < Col.Length; ++ i)
		{
			Col[i] = _Buttons[i];
		}
		Object.Destroy(_Buttons[_Buttons.Length-1].gameObject);
		_Buttons = Col;
    }

	protected override void ButtonPressed(string strName)
	{
		// Matches on the name of the collider hit in CheckBtnPressed, so these strings must equal
		// the button object names.
		switch(strName)
		{
		case "ButtonNoMusic":
			EvButtonMusic();
			break;
		case "ButtonQuit":
			EvButtonQuit();
			break;
		case "ButtonReset":
			EvButtonRestart();
			break;
		case "ButtonResume":
			EvButtonResume();
			break;
		case "ButtonFullScrMac":
			EvButtonFullScreen();
			break;
		}
	}
	
	public void EvButtonResume()
	{
		if(_SfxBtnResumePressed)
		{
			_SfxBtnResumePressed.Play();
		}
		if(EventBtnResumePressed != null)
		{
			EventBtnResumePressed();
		}
	}
	
	public void EvButtonFullScreen()
	{
		Screen.fullScreen = !Screen.fullScreen;
	}
	
	void EvButtonQuit()
	{
		if(_SfxBtnQuitPressed)
		{
			_SfxBtnQuitPressed.Play();
		}
		// Each subscription is removed by EvBtnQuitConfirmed whatever the answer, so the handler
		// is attached only while a confirmation is pending.
		DialogConfirm.EventButtonPressed += EvBtnQuitConfirmed;
		GUICamera.instance.ShowDialogConfirm(true, DialogConfirm.EType.QUIT);
	}
	
	void EvBtnQuitConfirmed(EButtonType eButtonType, DialogConfirm.EType eType)
	{
		if(_SfxBtnQuitPressed)
		{
			_SfxBtnQuitPressed.Play();
		}
		if(eButtonType == EButtonType.YES)
		{
			if(EventBtnQuitPressed != null)
			{
				EventBtnQuitPressed();
			}
			// After the quit event on YES, a bonus stage additionally has its stage status
			// updated.
			if(Level.instance.IsBonusStage)
			{
				Level.instance.UpdateStageStatus();
			}
		}
		DialogConfirm.EventButtonPressed -= EvBtnQuitConfirmed;
	}
	
	void EvButtonRestart()
	{
		if(_SfxBtnRestartPressed)
		{
			_SfxBtnRestartPressed.Play();
		}
		// Attached for the duration of one confirmation and removed in EvBtnRestartConfirmed,
		// whether the answer is YES or NO.
		DialogConfirm.EventButtonPressed += EvBtnRestartConfirmed;
		GUICamera.instance.ShowDialogConfirm(true, DialogConfirm.EType.RESTART);
	}
	
	void EvBtnRestartConfirmed(EButtonType eButtonType, DialogConfirm.EType eType)
	{
		if(_SfxBtnRestartPressed)
		{
			_SfxBtnRestartPressed.Play();
		}
		if(eButtonType == EButtonType.YES)
		{
			if(EventBtnRestartPressed != null)
			{
				EventBtnRestartPressed();
			}
			// On YES the console is hidden after the restart event is raised.
			Console.Visible = false;
		}
		DialogConfirm.EventButtonPressed -= EvBtnRestartConfirmed;
	}
	
	void EvButtonMusic()
	{
		if(_SfxBtnMusicPressed)
		{
			_SfxBtnMusicPressed.Play();
		}
		if(EventBtnMusicPressed != null)
		{
			EventBtnMusicPressed();
		}
		// Without a boss the cycle is 1 (all on) to 0 (ambient only) to -1 (silent) and back to 1,
		// which restarts the initial song.
		if(!MusicManager.instance.BossOnStage)
		{
			int iConfigMusic = PlayerPrefs.GetInt("MusicEnabled", 1);
			switch(iConfigMusic)
			{
			case -1:
				PlayerPrefs.SetInt("MusicEnabled", 1);
				MusicManager.instance.FadeOutFadeIn(MusicManager.instance.COInitClip, MusicManager.EMusicType.SONG);
				MusicManager.instance.EnableSound(true);
				_BtnNoMusicRenderer.enabled = false;
				_BtnNoSoundRenderer.enabled = false;
				break;
			case 0:
				MusicManager.instance.FadeOut();
				PlayerPrefs.SetInt("MusicEnabled", -1);
				MusicManager.instance.EnableSound(false);
				_BtnNoSoundRenderer.enabled = true;
				break;
			case 1:
				PlayerPrefs.SetInt("MusicEnabled", 0);
				MusicManager.instance.FadeOutFadeIn(MusicManager.instance._Ambient, MusicManager.EMusicType.AMBIENT);
				_BtnNoMusicRenderer.enabled = true;
				break;
			}
		}
		else
		{
			// With a boss on stage, 1 and 0 both go straight to -1 (silent) and -1 goes to 0
			// (ambient), so this branch never restores value 1.
			int iConfigMusic = PlayerPrefs.GetInt("MusicEnabled", 1);
			switch(iConfigMusic)
			{
			case -1:
				PlayerPrefs.SetInt("MusicEnabled", 0);
				MusicManager.instance.EnableSound(true);
				MusicManager.instance.FadeOutFadeIn(MusicManager.instance._Ambient, MusicManager.EMusicType.AMBIENT);
				_BtnNoSoundRenderer.enabled = false;
				_BtnNoMusicRenderer.enabled = true;
				break;
			case 0:
				PlayerPrefs.SetInt("MusicEnabled", -1);
				MusicManager.instance.EnableSound(false);
				MusicManager.instance.FadeOut();
				_BtnNoSoundRenderer.enabled = true;
				break;
			case 1:
				PlayerPrefs.SetInt("MusicEnabled", -1);
				MusicManager.instance.EnableSound(false);
				MusicManager.instance.FadeOut();
				_BtnNoMusicRenderer.enabled = true;
				_BtnNoSoundRenderer.enabled = true;
				break;
			}
		}
	}
	
	public override void EvEndShowing ()
	{
		base.EvEndShowing();
	}
}
