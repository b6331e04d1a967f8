using UnityEngine;

// Base of the show/hide animations of dialogs and GUI controls; without an animation it just (de)activates the object.
public class DialogInOut : MonoBehaviour
{
	public delegate void delegateInOutEnd();
	
	public delegateInOutEnd _EvShowingEnd = null;
	public delegateInOutEnd _EvHidingEnd = null;
	
	public virtual bool Visible
	{
		get { return gameObject.active; }
		set
		{
			gameObject.SetActiveRecursively(value);
			if(value && _EvShowingEnd != null)
			{
				_EvShowingEnd();
			}
			else if(!value && _EvHidingEnd != null)
			{
				_EvHidingEnd();
			}
		}
	}
	
	public virtual bool IsActive
	{
		get { return gameObject.active; }
	}
	
	//----------------------------
	// back to the hidden start state at once, without events
	public virtual void Reset()
	{
		gameObject.SetActiveRecursively(false);
	}
}
