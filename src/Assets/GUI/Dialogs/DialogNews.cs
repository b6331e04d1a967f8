/*
 * Closes the news dialog when the screen is clicked while the dialog is active, and handles Escape
 * through ButtonPressed. After the base end-of-hiding notification, it also raises the static
 * EventEndHiding event.
 */
using UnityEngine;

public class DialogNews : TDialog 
{
	public delegate void delegateVoid();
    public static event delegateVoid EventEndHiding = null;
	
	void Update () 
	{
		if(Input.GetKeyUp(KeyCode.Escape)
			&& IsActive)
		{
			ButtonPressed("NO");
		}
	}
	
	public override void EvMouseButtonDown (Vector3 vPos, Camera coCamera)
	{
		if(IsActive)
        {
            Visible = false;
        }
	}

    public override void EvEndHiding()
    {
        base.EvEndHiding();
        if (EventEndHiding != null)
        {
            EventEndHiding();
        }
    }
}
