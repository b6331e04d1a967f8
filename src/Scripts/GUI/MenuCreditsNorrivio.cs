/*
 * Runs the credits screen: it stays disabled until MainMenuCameraScript raises its credits event,
 * then turns on particles, texture movement and the back arrow. It goes back on Escape or a
 * raycast hit on the back button once the camera is near the end of its path. While the mouse is
 * not held, it scrolls the credits automatically. At the end of the scroll it reports the credits
 * as watched and starts again. Going back hands control to the camera's HelpDialog_GoBack.
 */
using UnityEngine;

[RequireComponent(typeof(KineticScroll))]
[AddComponentMenu("Scripts/GUI/MenuCredits Norrivio")]
public class MenuCreditsNorrivio : MonoBehaviour 
{
	public ArrowFlasher _ArrowBack;
	public KineticScroll _KineticScroll;
	public GameObject _ButtonGoBack;
	public MainMenuCameraScript _CameraScrypt;
	public ParticleEmitter _Emitter;				//obsuguje emitowanie czstek
	public MoveMaterialOffset _MoveTexture;				//obsuguje przemieszczanie tekstury (coby mi te teksty po niej jeszcze poszy)

	bool m_bDragObj;
	bool m_bActive;

	public float AutoScrollSpeed = 0.05f;


	void Start () {
		// The component stays disabled until the credits event enables it, so Update does nothing
		// on the main menu.
		this.enabled = false;
		_Emitter.emit = false;
		_MoveTexture.enabled = false;

		MainMenuCameraScript.EventBtnCreditsPressed += EvButtonCreditsPressed;
	}

	void OnDestroy()
	{
		MainMenuCameraScript.EventBtnCreditsPressed -= EvButtonCreditsPressed;
	}

	void Update ()
	{
		if(m_bDragObj && Input.GetMouseButtonUp(0))
		{
			m_bDragObj = false;
		}

		if(m_bActive && Input.GetKeyUp(KeyCode.Escape))
		{
			EvBtnBackPressed();
		}

		// Clicks count only once the camera has nearly reached the credits end (Position 0.9 or
		// more). The back button is tested before the scroll area.
		if(m_bActive && Input.GetMouseButtonDown(0) && _CameraScrypt.Position >= 0.9f)
		{
			RaycastHit rHit;

			//czy trafilimy we przycisk
			if(_ButtonGoBack.collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out rHit, Mathf.Infinity))
			{
				AudioSource audioSource = _ButtonGoBack.GetComponentInChildren<AudioSource>();
				if (audioSource)
					audioSource.Play();
				EvBtnBackPressed();
			}
			else if(this.collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out rHit, Mathf.Infinity))
			{
				m_bDragObj = true;
			}
		}

		// Auto scroll starts slightly later (0.96) and pauses while the mouse is held. At 0.05 per
		// second it grows by 0.05 each second.
		if(m_bActive && !Input.GetMouseButton(0) && _CameraScrypt.Position >= 0.96f)
		{
			_KineticScroll.CurrentScroll += AutoScrollSpeed * Time.deltaTime;
			if(_KineticScroll.CurrentScroll >= _KineticScroll.MaxScroll)
			{
                JDAchievements.instance.EvWatchedCredits();
				// Reaching MaxScroll reports the achievement event and wraps to the top, so each
				// full pass reports again.
				_KineticScroll.CurrentScroll = 0f;
			}
		}
	}
	void Restart()
	{
		_KineticScroll.CurrentScroll = 0f;
	}

	void EvBtnBackPressed()
	{
		// The camera reverses and releases its lock. Clearing m_bActive stops input here, though
		// the component stays enabled.
		_CameraScrypt.HelpDialog_GoBack();
		m_bActive = false;
		_ArrowBack.Disable();

		_Emitter.emit = false;
		_MoveTexture.enabled = false;
	}

	void EvButtonCreditsPressed()
	{
		this.enabled = true;
		m_bActive = true;
		// Every opening starts the scroll from the top.
		Restart();
		_ArrowBack.Enable();

		_Emitter.emit = true;
		_MoveTexture.enabled = true;
	}
}
