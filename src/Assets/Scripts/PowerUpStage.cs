/*
 * A power-up dropped in the stage. After SetSplineDir it flies in an arc to a spot beside the
 * carrier's path, then stays tappable for _ActiveTime and blinks during the last _BlinkingTime
 * seconds. If not tapped, it shrinks away and is destroyed. Its states advance on logic updates in
 * normal or end-game mode, and it announces itself through EventPowerUpCreated in Start and
 * EventPowerUpLost when it times out. A tap shrinks it with deactivation as the end action,
 * removes its collider and hands it to PowerUpManager, which keeps it until activation.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Power Up's/Power Up Stage"), RequireComponent(typeof(ScaleObjFromZero)), RequireComponent(typeof(ScaleObjToZero))]
public class PowerUpStage : MonoBehaviour
{
	public enum EPowerUp
	{
		EARTHQUAKE,
		MONEY_RAIN,
		UPGRADE_ALL_TOWERS,
		METEOR_SHOWER,
		SLOW_CLOUD,
		STORM_CLOUD,
		MONSTER_CRASHER,
		TORNADO
	}

	private enum EState
	{
		FLY,
		ACTIVE,
		BLINK,
		HIDING,
		HIDDEN
	}

	public delegate void delegateEvPowerUp(PowerUpStage coPowerUp);

	public static event delegateEvPowerUp EventPowerUpCreated;
	public static event delegateEvPowerUp EventPowerUpLost;

	public EPowerUp _PowerUpType = EPowerUp.TORNADO;	// used by the power-ups without own class (tornado, storm, upgrade all towers)
	public float _ActiveTime = 10f;
	public float _BlinkingTime = 3f;
	public float _BlinkingSpeed = 4f;
	public float _FlyTime = 1f;
	public float _FlyAmplitude = 1f;
	public float _ThrowDist = 1f;

	/// <summary>
	/// Copied from _PowerUpType in Start, so PowerUpType reads the enum's first value before Start.
	/// </summary>
	protected EPowerUp m_ePowerUpType;
	private EState m_eState;

	/// <summary>
	/// Decides at the end of hiding whether the object is destroyed or kept.
	/// </summary>
	private bool m_bCatched;
	private float m_fTimer;
	private float m_fBlend;
	private Vector3 m_vStartPos;
	/// <summary>
	/// Offset from start to the flight's end point; it stays zero if SetSplineDir is never called,
	/// so the power-up only bobs in place.
	/// </summary>
	private Vector3 m_vDeltaPos;
	private Vector3 m_vPosition;
	private Transform m_COTransform;
	private ScaleObjToZero m_COScaleToZero;
	private Renderer[] m_tRenderers;

	public EPowerUp PowerUpType
	{
		get { return m_ePowerUpType; }
	}

	//----------------------------------------------------------------
	void Awake()
	{
		m_COTransform = transform;
		m_COScaleToZero = GetComponent<ScaleObjToZero>();
		m_COScaleToZero.enabled = false;	// it scales the power-up away once caught or lost
		m_vStartPos = m_COTransform.position;
		m_vPosition = m_vStartPos;
	}

	//----------------------------------------------------------------
	public virtual void Start()
	{
		m_ePowerUpType = _PowerUpType;
		m_tRenderers = GetComponentsInChildren<Renderer>();
		m_fTimer = 0f;
		SoundManager.instance.PlaySound(SoundManager.ESoundID.STAGE_POWERUP_DROP);
		// Unsubscribed either when it reaches HIDDEN or in OnDestroy.
		LogicManager.EventLogicUpdate += LogicUpdate;
		if (EventPowerUpCreated != null)
		{
			EventPowerUpCreated(this);
		}
	}

	//----------------------------------------------------------------
	void OnDestroy()
	{
		LogicManager.EventLogicUpdate -= LogicUpdate;
	}

	//----------------------------------------------------------------
	// the power-up is thrown sideways from the path of the monster that carried it, then stays inside the screen
	public void SetSplineDir(Vector3 vSplineDir)
	{
		vSplineDir.y = 0f;
		vSplineDir.Normalize();
		m_vStartPos = m_COTransform.position;
		m_vPosition = m_vStartPos;
		// Picks one of the two perpendiculars at random; a direction of (1,0,0) gives (0,0,1) or
		// (0,0,-1), scaled by _ThrowDist.
		if (Random.value >= 0.5f)
		{
			m_vDeltaPos = new Vector3(-vSplineDir.z, 0f, vSplineDir.x);
		}
		else
		{
			m_vDeltaPos = new Vector3(vSplineDir.z, 0f, -vSplineDir.x);
		}
		m_vDeltaPos *= _ThrowDist;
		Vector3 vDest = m_vStartPos + m_vDeltaPos;
		if (Level.instance)
		{
			Vector3 vLeftTop = Level.instance.LeftTopScreenBound;
			Vector3 vRightBottom = Level.instance.RightBottomScreenBound;
			// The destination is clamped to the screen bounds and the offset recomputed, so the
			// flight ends on screen.
			vDest.x = Mathf.Clamp(vDest.x, vLeftTop.x, vRightBottom.x);
			vDest.z = Mathf.Clamp(vDest.z, vRightBottom.z, vLeftTop.z);
		}
		m_vDeltaPos = vDest - m_vStartPos;
	}

	//----------------------------------------------------------------
	// only power-ups that need their carrier (monster crasher: its path) override it; called with null too
	public virtual void SetMonsterCarring(Monster monster)
	{
	}

	//----------------------------------------------------------------
	private void LogicUpdate()
	{
		// END_GAME is accepted too, so a dropped power-up keeps flying and expiring on the end
		// screen.
		if (Level.instance.StageState != Level.EGameState.MODE_NORMAL && Level.instance.StageState != Level.EGameState.END_GAME)
		{
			return;
		}
		switch (m_eState)
		{
		case EState.FLY:
			UpdateFly();
			break;
		case EState.ACTIVE:
			UpdateActive();
			break;
		case EState.BLINK:
			UpdateBlink();
			break;
		case EState.HIDING:
			UpdateHiding();
			// HIDING returns before the position write so the shrink is not moved; HIDDEN does
			// nothing.
			return;
		default:
			return;
		}
		m_COTransform.position = m_vPosition;
		HelperClass.instance.CalcPosY(m_COTransform);
	}

	//----------------------------------------------------------------
	private void UpdateFly()
	{
		m_fTimer += LogicManager.deltaTime;
		float fTime = Mathf.Clamp01(m_fTimer / _FlyTime);
		// Linear travel plus a sine bump along +z that is 0 at both ends and peaks at the middle:
		// at fTime 0.5 it is +_FlyAmplitude.
		m_vPosition = m_vStartPos + m_vDeltaPos * fTime + Vector3.forward * (_FlyAmplitude * Mathf.Sin(Mathf.PI * fTime));
		if (fTime >= 1f)
		{
			// The same timer becomes the countdown of the active time.
			m_fTimer = _ActiveTime;
			m_eState = EState.ACTIVE;
		}
	}

	//----------------------------------------------------------------
	private void UpdateActive()
	{
		m_fTimer -= LogicManager.deltaTime;
		// It stays steadily visible for _ActiveTime minus _BlinkingTime seconds.
		if (m_fTimer <= _BlinkingTime)
		{
			m_fBlend = 1f;
			m_eState = EState.BLINK;
		}
	}

	//----------------------------------------------------------------
	private void UpdateBlink()
	{
		m_fTimer -= LogicManager.deltaTime;
		if (m_fTimer > 0f)
		{
			m_fBlend += _BlinkingSpeed * LogicManager.deltaTime;
			// Visible during half of each PingPong cycle; at speed 4 the blend covers a full cycle
			// of 2 in 0.5 s, giving two blinks per second.
			SetRenderersEnabled(Mathf.PingPong(m_fBlend, 1f) > 0.5f);
		}
		else
		{
			StartHiding(false);
			if (EventPowerUpLost != null)
			{
				EventPowerUpLost(this);
			}
		}
	}

	//----------------------------------------------------------------
	// a caught power-up stays (inactive) in PowerUpManager's cache until the player uses it
	private void UpdateHiding()
	{
		// Waits until ScaleObjToZero has switched itself off.
		if (m_COScaleToZero.enabled)
		{
			return;
		}
		m_eState = EState.HIDDEN;
		LogicManager.EventLogicUpdate -= LogicUpdate;
		if (!m_bCatched)
		{
			Destroy(gameObject);
		}
	}

	//----------------------------------------------------------------
	private void StartHiding(bool bCatched)
	{
		m_bCatched = bCatched;
		m_eState = EState.HIDING;
		// A caught power-up is deactivated after shrinking and kept, while a lost one is left for
		// UpdateHiding to destroy.
		m_COScaleToZero._EndAction = bCatched ? ScaleObjToZero.EAction.OBJECT_DEACTIVATE : ScaleObjToZero.EAction.NONE;
		m_COScaleToZero.enabled = true;
		GetComponent<ScaleObjFromZero>().enabled = false;
		// Renderers are turned back on so a blink that was off does not shrink invisibly.
		SetRenderersEnabled(true);
		if (collider)
		{
			// Without a collider it can no longer be tapped, and the bot skips it.
			Destroy(collider);
		}
	}

	//----------------------------------------------------------------
	private void SetRenderersEnabled(bool bEnabled)
	{
		for (int i = 0; i < m_tRenderers.Length; i++)
		{
			m_tRenderers[i].enabled = bEnabled;
		}
	}

	//----------------------------------------------------------------
	// GameInput: tap on layer 13
	public void EvMouseLBClick()
	{
		// Repeated taps while shrinking or hidden are ignored, so it is cached only once.
		if (m_eState == EState.HIDING || m_eState == EState.HIDDEN)
		{
			return;
		}
		SoundManager.instance.PlaySound(SoundManager.ESoundID.POWERUP_TAKE);
		StartHiding(true);
		TSingleton<PowerUpManager>.singleton.CatchPowerUp(this);
	}
}
