using UnityEngine;

// Letterbox bars shown over the planet while the intro plays.
public class CinematicScreen : MonoBehaviour
{
	public DialogInOut[] _Bars = null;			// e.g. two DialogMoveFromToLinear sliding in from the top and bottom edges
	
	//----------------------------
	public void ShowCinematic()
	{
		SetBarsVisible(true);
	}
	
	//----------------------------
	public void HideCinematic()
	{
		SetBarsVisible(false);
	}
	
	//----------------------------
	void SetBarsVisible(bool bVisible)
	{
		for(int i = 0; i < _Bars.Length; ++i)
		{
			_Bars[i].Visible = bVisible;
		}
	}
}
