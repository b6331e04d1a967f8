/*
 * Shows the help image for one tutorial id, switching the level into TUTORIAL state and raising
 * EventTutorialShowed(true). Tapping the "Ekran" collider hides the dialog and raises
 * EventBtnOkPressed. When hiding finishes, the level returns to MODE_NORMAL and
 * EventTutorialShowed(false) is raised.
 */
using UnityEngine;

public class DialogTutorial : TDialog 
{
	public delegate void delegateButtonPressed();
	public delegate void delegateBool( bool bEnabled );
	
	public static event delegateButtonPressed EventBtnOkPressed = null;
	public static event delegateButtonPressed EventDialogEndHidng = null;
	public static event delegateBool EventTutorialShowed = null;
	
	[System.Serializable]
	public class TutorialData
	{
		public GameObject _TutorialObject;
		public MenuHelp.EUnlockHelp _TutorialID;
	}
	public GameObject _Ekran = null;
	public GameObject _HelpImages = null;
	
	public TutorialData[] _Tutorial = null;
	
	protected override void ButtonPressed(string strName)
	{
		switch(strName)
		{
		case "Ekran":
			EvBtnOkPressed();
			break;
		}
	}

	protected void EvBtnOkPressed()
	{
		Visible = false;
		if(EventBtnOkPressed != null)
		{
			EventBtnOkPressed();
		}
	}
	
	public override void EvEndHiding ()
	{
		base.EvEndHiding();
		if(EventDialogEndHidng != null)
		{
			EventDialogEndHidng();
		}
		Level.instance.StageState = Level.EGameState.MODE_NORMAL; 
		if(EventTutorialShowed != null)
		{
			EventTutorialShowed(false);
		}
	}
	
	public void SetTutorialVisible(MenuHelp.EUnlockHelp eEventId, bool bVisible)
	{
		if(bVisible)
		{
			Level.instance.StageState = Level.EGameState.TUTORIAL;
			if(EventTutorialShowed != null)
			{
				EventTutorialShowed(true);
			}
		}
		
		// All help images are switched off first. With bVisible false none is switched back on and
		// the level state stays as it is, so hiding the dialog is done separately through Visible.
		_HelpImages.SetActiveRecursively(false);
		for(int i = 0; i < _Tutorial.Length; ++i)
		{
			if(_Tutorial[i]._TutorialID == eEventId && bVisible)
			{
				_Tutorial[i]._TutorialObject.SetActiveRecursively(bVisible);
			}
			
		}
	}
	
	[ContextMenu("Init Help Images")]
	public void InitHelpImages()
	{
		// The tutorial ids come from child indices cast to EUnlockHelp, so the children of
		// _HelpImages must be ordered to match the enum values.
		_Tutorial = new TutorialData[_HelpImages.transform.childCount];
		for(int i = 0; i < _HelpImages.transform.childCount; ++i)
		{
			_Tutorial[i] = new TutorialData();
			_Tutorial[i]._TutorialObject = _HelpImages.transform.GetChild(i).gameObject;
			_Tutorial[i]._TutorialID = (MenuHelp.EUnlockHelp)i;
		}
	}
}
