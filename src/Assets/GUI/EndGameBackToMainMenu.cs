/*
 * Controls the credits screen: it forwards left-mouse input to the DialogManager and shows a back
 * button once the credits scroll passes _MinScroll. Escape then opens a confirmation dialog.
 * Either answer loads the main menu through the loading screen, and a YES also runs
 * InitSaveGame.InitEngGame first.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/BackToMainMenu")]
public class EndGameBackToMainMenu : MonoBehaviour
{
	public MeshRenderer _MeshRenderer = null;
	public float _MinScroll = 20.0f;
	public KineticScroll _Credits;
	public DialogManager _DialogManager;
	
	void Awake()
	{
		_MeshRenderer.enabled = false;
	}

	void Update()
	{	
		if(Input.GetMouseButtonDown(0))
	    {
	        _DialogManager.EvMouseButtonDown(Input.mousePosition);
	    }
	    
	    if(Input.GetMouseButton(0))
	    {
	        _DialogManager.EvMouseButton(Input.mousePosition);   
	    }
	    
	    if(Input.GetMouseButtonUp(0))
	    {
	        _DialogManager.EvMouseButtonUp(Input.mousePosition);
	    }
	    
	    if(Input.GetKeyUp(KeyCode.Escape))
		{
			EvClick();
		}
		
		// Once shown, the back button is never hidden again in this code.
		if(!_MeshRenderer.enabled && _Credits.CurrentScroll > _MinScroll)
		{
			_MeshRenderer.enabled = true;
		}
	}
	
	void EvClick()
	{
		// Escape does nothing until the back button is visible.
		if(_MeshRenderer.enabled)
		{
			// Removing before adding keeps a single subscription when Escape is pressed repeatedly
			// before an answer.
			DialogConfirm.EventButtonPressed -= EvConfirmed;
			DialogConfirm.EventButtonPressed += EvConfirmed;
			AudioSource _Audio = gameObject.GetComponentInChildren<AudioSource>();
			if(_Audio)
			{
				_Audio.Play();
			}
			_DialogManager.ShowDialog("DialogConfirm");
		}
	}
	void EvConfirmed(TDialog.EButtonType eButton, DialogConfirm.EType eType)
	{
		if(eButton == TDialog.EButtonType.YES)
		{
			InitSaveGame.InitEngGame();
		}
		// The handler detaches itself and leaves for the main menu whatever the answer, so NO
		// exits as well.
		DialogConfirm.EventButtonPressed -= EvConfirmed;
		SecurePrefs.SetString("LoadingStageName", "MainMenu3D");
		GUILoadingScreen2.instance.ActivateFadeIn();
	}	
}
