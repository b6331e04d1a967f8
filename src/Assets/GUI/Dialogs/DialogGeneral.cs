using UnityEngine;

// Tutorial / message box of the stage HUD. A MESSAGE or TASK_COMPLETED is closed by a tap; a TASK_TO_DO stays
// (and lets taps through) until the game hides it. EventMessageEndShow = the shown message has been hidden.
public class DialogGeneral : TDialog
{
	public enum EMessageType
	{
		NONE,
		MESSAGE,
		TASK_TO_DO,
		TASK_COMPLETED,
	}
	
	public delegate void delegateVoid();
	public static event delegateVoid EventMessageEndShow = null;
	
	public TextMesh _Text = null;
	public GameObject[] _TypeIcons = new GameObject[0];		// one per EMessageType, in its order (entries may be empty)
	
	//----------------------------
	public void SetText(string strText, EMessageType eMsgType)
	{
		_Text.text = strText;
		IsModal = eMsgType == EMessageType.MESSAGE || eMsgType == EMessageType.TASK_COMPLETED;
		for(int i = 0; i < _TypeIcons.Length; ++i)
		{
			if(_TypeIcons[i])
			{
				_TypeIcons[i].SetActiveRecursively(i == (int)eMsgType);
			}
		}
	}
	
	//----------------------------
	public string GetText()
	{
		return _Text.text;
	}
	
	//----------------------------
	public override void EvMouseButtonDown(Vector3 vPos, Camera coCamera)
	{
		if(IsActive && IsModal)
		{
			Visible = false;
		}
	}
	
	//----------------------------
	public override void EvEndHiding()
	{
		base.EvEndHiding();
		if(EventMessageEndShow != null)
		{
			EventMessageEndShow();
		}
	}
}
