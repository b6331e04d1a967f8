/*
 * Base class for the dialogs. Visibility is either handed to a DialogInOut animator or applied
 * instantly by activating the object. In the instant case the end-of-showing and end-of-hiding
 * handlers run inside the Visible setter. Otherwise Awake links them to the animator's callbacks,
 * and they in turn raise the delegates that carry the dialog name. Mouse-down input raycasts the
 * button colliders and passes the hit name to ButtonPressed, which subclasses override.
 */
using UnityEngine;

public class TDialog : MonoBehaviour 
{
	public enum EButtonType
	{
		YES,
		NO,
	}
	
	public DialogInOut _DialogInOut = null;
	
    public delegate void delegateDialogShowEnd(string strDialogName);
    public delegate void delegateDialogHideEnd(string strDialogName);
    public delegate void delegateDialogDestroyed(string strDialogName);
    
    public Collider[] _Buttons = null;
    
	public bool IsModal
	{
		get{return _IsModal;}
		set{_IsModal = value;}
	}
	
	public virtual bool Visible
	{
		get 
		{
			if(_DialogInOut)
			{
				return _DialogInOut.Visible;
			}
			else
			{
				return gameObject.active; 
			}
		}
		
		set
		{
			if(_DialogInOut)
			{
				_DialogInOut.Visible = value;
			}
			else
			{
				gameObject.SetActiveRecursively(value);
				if(value)
				{
					EvEndShowing();
				}
				else
				{
					EvEndHiding();
				}
			}
		}
	}
	
	public virtual bool IsActive
	{
		get
		{
			if(_DialogInOut)
			{
				return _DialogInOut.IsActive;
			}
			else
			{
				return gameObject.active; 
			}
		}
	}
	
	public delegateDialogShowEnd EvDialogEndShowing = null;
    public delegateDialogHideEnd EvDialogEndHiding = null;
    public delegateDialogDestroyed EvDialogDestroyed = null;
    
    public bool _IsModal = false;
    
    // Use this for initialization
    public virtual void Awake()
    {
    	// Subclasses that override Awake must call this base version, or their end-of-showing and
    	// end-of-hiding handlers never fire when an animator is used.
    	if(_DialogInOut)
		{	
			_DialogInOut._EvHidingEnd += EvEndHiding;
			_DialogInOut._EvShowingEnd += EvEndShowing;
		}
    }
    
    protected virtual void CheckBtnPressed(Vector3 vPos, Camera coCamera)
    {
    	// Clicks are ignored unless the dialog is fully shown, so presses during an animation do
    	// nothing.
    	if(IsActive)
    	{
	    	Ray mRay = coCamera.ScreenPointToRay(vPos);
			RaycastHit rcHit;
			// Colliders are tested in array order and only the first hit is reported, so when
			// buttons overlap the earlier entry wins.
			for(int i = 0; i < _Buttons.Length; ++i)
		    {
		        if(_Buttons[i].Raycast(mRay, out rcHit, Mathf.Infinity))
		        {
		            ButtonPressed(_Buttons[i].name);
		            break;
		        }
		    }          
		}
    }
    
    public virtual void EvMouseClick(Vector3 vPos, Camera coCamera)
    {
    }
    
    public virtual void EvMouseButtonDown(Vector3 vPos, Camera coCamera)
    {
    	CheckBtnPressed(vPos, coCamera);
    }
	
	public virtual void EvMouseButtonUp (Vector3 vPos)
	{	
	}
	
	public virtual void EvMouseButton (Vector3 vPos)
	{	
	}
	
	public virtual void EvEndShowing()
	{
		if(EvDialogEndShowing != null)
		{
			EvDialogEndShowing.Invoke(name);
		}
	}
	
	public virtual void EvEndHiding()
	{
		if(EvDialogEndHiding != null)
		{
			EvDialogEndHiding(name);
		}
	}
    
    protected virtual void ButtonPressed(string strName)
    {
    }
    
    public virtual void OnDestroy()
    {
    	if(EvDialogDestroyed != null)
		{
			EvDialogDestroyed(this.name);
		}
    }
}
