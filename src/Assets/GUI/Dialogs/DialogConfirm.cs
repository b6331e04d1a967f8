using UnityEngine;

// Yes/No question; its buttons are the colliders named "YES" and "NO" in _Buttons. Hides itself on an answer.
public class DialogConfirm : TDialog
{
	public enum EType
	{
		QUIT,
		RESTART,
		NEED_HELP,
	}
	
	public delegate void delegateButtonPressed(EButtonType eButtonType, EType eType);
	public delegate void delegateVoid();
	
	public static event delegateButtonPressed EventButtonPressed = null;
	public static event delegateVoid EventEndHiding = null;
	
	public TextMesh _Text = null;
	public string[] _Texts = null;				// question per EType, in its order
	public AudioSource _SfxButtonPressed = null;
	
	private EType m_eType = EType.QUIT;
	
	//----------------------------
	public void InitText(EType eType)
	{
		m_eType = eType;
		_Text.text = _Texts[(int)eType];
	}
	
	//----------------------------
	protected override void ButtonPressed(string strName)
	{
		switch(strName)
		{
		case "YES":
			EvAnswer(EButtonType.YES);
			break;
		case "NO":
			EvAnswer(EButtonType.NO);
			break;
		}
	}
	
	//----------------------------
	void EvAnswer(EButtonType eButtonType)
	{
		if(_SfxButtonPressed)
		{
			_SfxButtonPressed.Play();
		}
		// hide first: a listener may ask the question again
		Visible = false;
		if(EventButtonPressed != null)
		{
			EventButtonPressed(eButtonType, m_eType);
		}
	}
	
	//----------------------------
	public override void EvEndHiding()
	{
		base.EvEndHiding();
		if(EventEndHiding != null)
		{
			EventEndHiding();
		}
	}
}
