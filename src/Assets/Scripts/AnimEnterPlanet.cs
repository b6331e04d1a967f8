/*
 * Forwards each of four calls to the assigned StageSelector, so that events received on this
 * object reach the planet's start-game sequence.
 */
using UnityEngine;

public class AnimEnterPlanet : MonoBehaviour {

    public StageSelector _Planet;

	// Use this for initialization
	void Start () {
	
	}

    public void EvEnterStarchip()
    {
        _Planet.EvAnimStartGameEnableSpaceShip();
    }
    public void EvEnterParachuter()
    {
        _Planet.EvAnimStartGameEnableParachuter();
    }
    public void EvParachuterLanded()
    {
        _Planet.EvAnimStartGameEnableParachuterLanded();
    }
    public void EvEndAnimation()
    {
        _Planet.EvAnimationStartGameEnded();
    }
}
