/*
 * Plays the end-of-game sequence: on load it mutes all audio if the saved setting asks for it,
 * hides the monsters and hooks the loading screen's fade-out event, and Start then begins that
 * fade and the invasion sound. The public Ev methods are called from outside this class, each
 * performing one step: stopping the ships, playing sounds, showing the monsters, starting steam,
 * swapping the background shader and finally showing the end dialog. Update only forwards a click
 * to the back-to-menu button once the loading screen is hidden and the button is active.
 */
using UnityEngine;

public class AnimEndGame : MonoBehaviour
{   
    public AudioSource _StageMusic;
    public AudioSource _PhotoSound;
    public AudioSource _SoundThrowMonsters;
    public AudioSource _SoundChalwaInwazja;
    public AudioSource _SoundSteam;
    public GameObject _Diploglob;
    public GameObject _EndGameDialog;
    public GameObject _CongratsDialog;
    public GameObject _EndGameBgr;
    public ParticleEmitter _PlanetSteam;
    public GameObject _Ships;
    public GameObject _GUIBackground;
    public GameObject _GUITextCongrats;
    public Collider _BtnBackToMainMenu;
    public GameObject[] _Monsters;
    public ParticleEmitter _FXCongrats;

	void Awake () {
        // Only the value -1 mutes, and AudioListener.volume is global, so every sound in the scene
        // is silenced, not just the music; the default of 1 keeps sound on.
        if (PlayerPrefs.GetInt("MusicEnabled", 1) == -1)
        {
            AudioListener.volume = 0f;
        }
        // Monsters start hidden; EvEnableMonsters shows them and EvEndAnimation hides them again.
        for (int i = 0; i < _Monsters.Length; ++i)
        {
            _Monsters[i].SetActiveRecursively(false);
        }
        // Subscribing in Awake puts the handler in place before Start begins the fade. OnDestroy
        // removes it so the static event keeps no reference to a destroyed component.
        GUILoadingScreen2.EvEndFadeOut += EvEndFadeInScreen;
    }

    void Start()
    {
        // When this fade ends, the loading screen raises EvEndFadeOut, which runs
        // EvEndFadeInScreen through the subscription made in Awake.
        GUILoadingScreen2.instance.ActivateFadeOut();
        _SoundChalwaInwazja.Play();
    }
    void OnDestroy()
    {
        GUILoadingScreen2.EvEndFadeOut -= EvEndFadeInScreen;
    }
	
	// Update is called once per frame
	void Update () {

        // Clicks count only when the loading screen is hidden and the button is active, so a click
        // during the fade does nothing.
        if (Input.GetMouseButtonDown(0) && GUILoadingScreen2.instance.ScreenState ==GUILoadingScreen2.EScreenState.HIDE && _BtnBackToMainMenu.gameObject.active)
        {
            Ray r = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;            
            // Collider.Raycast tests only this one collider, so other objects in front of the
            // button cannot block the click.
            if (_BtnBackToMainMenu.Raycast(r,out hit,  float.PositiveInfinity))
            {      
                // RequireReceiver makes Unity log an error if nothing on the button handles
                // EvClick.
                _BtnBackToMainMenu.SendMessage("EvClick", SendMessageOptions.RequireReceiver);
            }
        }
	}
    public void EvShipsArrived()
    {
        // Turning off every MoveMaterialOffset under the ships freezes their movement once they
        // have arrived.
        MoveMaterialOffset[] arrShipMovers =_Ships.GetComponentsInChildren<MoveMaterialOffset>();
        for (int i = 0; i < arrShipMovers.Length; ++i)
        {
            arrShipMovers[i].enabled = false;
        }
        _SoundChalwaInwazja.Stop();
    }
    public void EvStartShaking()
    {
        _SoundThrowMonsters.Play();
    }
    public void EvEnableMonsters()
    {
        for (int i = 0; i < _Monsters.Length; ++i)
        {
            _Monsters[i].SetActiveRecursively(true);
        }
    }
    public void EvShakingOver()
    {
        _PlanetSteam.emit = true;
        _SoundSteam.Play();
    }
    public void EvEndCongrats()
    {
        // The shader is looked up by name at run time; if Shader.Find returns nothing, the
        // assignment will not give the darkening effect.
        _EndGameBgr.renderer.material.shader = Shader.Find("Ali/PhotoDarkening");
    }
    public void EvEndDarkening()
    {
        
        _EndGameDialog.SendMessage("OnActivate");
    }
    public void EvEndAnimation()
    {
        _PlanetSteam.emit = false;
        _EndGameDialog.SetActiveRecursively(true);
        gameObject.animation.Play("PhotoFlash");
        // The background is made fully transparent and the congratulations text shrunk to zero so
        // both start invisible for the effects that follow.
        _GUIBackground.renderer.material.SetColor("_Color", new Color(1f,1f,1f, 0f));
        _GUITextCongrats.transform.localScale = Vector3.zero;
        _PhotoSound.Play();
        _SoundSteam.Stop();
        // All scene actors are hidden so that only the end dialog and the photo-flash animation
        // remain.
        _Diploglob.SetActiveRecursively(false);
        _Ships.SetActiveRecursively(false);
        for (int i = 0; i < _Monsters.Length; ++i)
        {
            _Monsters[i].SetActiveRecursively(false);
        }
    }
    public void EvCongratsBoingEnd()
    {
        _FXCongrats.Emit();
    }
    /// <summary>
    /// Runs once the loading screen raises EvEndFadeOut, reporting the end of the game to the
    /// achievements system.
    /// </summary>
    protected void EvEndFadeInScreen()
    {
        JDAchievements.instance.EvEndGame();
    }
}
