/*
 * A collectible coin that grows in while flying an arc from its spawn point, may hop in damped
 * bounces, stays clickable until it blinks and fades, or flies to the gems pool when clicked. All
 * state that Save and LoadCoin persist lives in PrivateData. Per-frame work is driven by
 * LogicManager's update and draw events, subscribed in Start and removed in OnDestroy. LogicUpdate
 * dispatches on ECoinState, and each Update method moves the coin to the next state. The static
 * events EventCoinPressed and EventCoinLost report whether the player took the coin or lost it.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Inne/Coin")]
public class Coin : MonoBehaviour
{
	#region types
	/// <summary>
	/// Serializable so JellyPrefs can write and read it as a whole; LoadCoin replaces the entire
	/// instance.
	/// </summary>
	[System.Serializable]
	public class PrivateData
	{
		public float		m_fMoney;
		public float		m_fBlendSpeed;
		public float		m_fFlyTimer;
		public float		m_FadeToPoolTime;
		public float		m_fCurrFallDist;
		public float		m_fCurrFlyAmplitude;
		public Vector3		m_vBottomRightlevelBound;
		public Vector3		m_vPosition;
		public ECoinState	m_eCoinState;
		public float		m_fBlend = 1.0f;
		public float		m_ActiveTime = 10.0f;
		/// <summary>
		/// Length of the flight to the pool; EvMouseLBClick overwrites it with the scale timer at
		/// the moment of the click.
		/// </summary>
		public float		m_FadeToPoolTimer = 1.0f;
		public Vector3		m_vFIDeltaPos = new Vector3();
		public Vector3		m_vFIStartPos = new Vector3();
		public Vector3		m_vVecUp = Vector3.up;
		public Vector3		m_vVecUpShadow = Vector3.up;
		public Vector3		m_vVecShadow = new Vector3(1.0f, 0.0f, -1.0f);
	}

	/// <summary>
	/// Usual order is FADE_IN, ACTIVE, BLINK, FADE_OUT; a click leads to FADE_OUT_TO_POOL, and
	/// SetFallingOutScreen leads to FALL_DOWN, which returns to ACTIVE.
	/// </summary>
	public enum ECoinState
	{
		STATE_FADE_IN = 0,
		STATE_ACTIVE,
		STATE_BLINK,
		STATE_FADE_OUT,
		STATE_FADE_OUT_TO_POOL,
		STATE_FALL_DOWN,
	}

	public delegate void delegateEvCoin(Coin coCoin);
	#endregion

	#region variable
	/*pubic*/
	public MeshRenderer		_MeshRenderer;
	public float			ActiveTime = 10.0f;
	public float			MinThrowDist = 0.25f;
	public float			MaxThrowDist = 0.4f;
	public float			FlyTime = 1.0f;
	public float			FlyAmplitude = 2.0f;
	public float			BlinkingTime = 5.0f;
	public float			_BlinkingSpeed = 1.0f;
	public float			FallDist = 0.05f;
	public float			DampingFallDist = 0.9f;
	public float			MinFallDist = 0.2f;
	public int				_ShadowSpriteId = 24;
	public float			_OffsetFromBottomScreen = 1.5f;
	public float			_ScaleTime = 1.0f;
	public float			_MaxScale = 1.0f;

	/// <summary>
	/// Static, so one subscription hears every coin, and each handler receives the coin that raised
	/// it.
	/// </summary>
	public static event delegateEvCoin EventCoinPressed;
	public static event delegateEvCoin EventCoinLost;

	/*private*/
	private Transform		m_COTransform;
	private MeshRenderer	m_CORenderer;
	private float			m_fCoinScale;
	private float			m_fScaleTimer;
	private GameObject		m_GOTutorial;
	private PrivateData		m_PrivateData = new PrivateData();
	private Color			m_vColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private float			m_fShadowScale = 1.7f;
	#endregion

	#region properties
	public float Money
	{
		get { return m_PrivateData.m_fMoney; }
		set { m_PrivateData.m_fMoney = value; }
	}
	#endregion

	#region initialization
	/// <summary>
	/// The spawn position becomes the start of the first flight, and scale starts at zero so
	/// UpdateScaleIn can grow the coin.
	/// </summary>
	void Awake()
	{
		m_COTransform = transform;
		m_PrivateData.m_fBlendSpeed = _BlinkingSpeed;
		m_PrivateData.m_fFlyTimer = FlyTime;
		m_PrivateData.m_vFIStartPos = m_COTransform.position;
		m_PrivateData.m_vPosition = m_COTransform.position;
		m_PrivateData.m_ActiveTime = ActiveTime;
		m_PrivateData.m_fCurrFallDist = FallDist;
		m_PrivateData.m_fCurrFlyAmplitude = FlyAmplitude;
		m_COTransform.localScale = Vector3.zero;
	}

	void Start()
	{
		m_PrivateData.m_vVecShadow.Normalize();
		m_PrivateData.m_vVecUp *= HelperClass.instance.TOW_DEF_MAX_Y + HelperClass.instance.TOW_DEF_MIN_Y;
		m_PrivateData.m_vVecUpShadow *= HelperClass.instance.TOW_DEF_MAX_Y + HelperClass.instance.TOW_DEF_MIN_Y / 2.0f;
		// Flights are clipped against this z, raised by _OffsetFromBottomScreen so coins stop
		// above the bottom edge of the screen.
		m_PrivateData.m_vBottomRightlevelBound = Level.instance.RightBottomScreenBound;
		m_PrivateData.m_vBottomRightlevelBound.z += _OffsetFromBottomScreen;
		SoundManager.instance.PlaySound(SoundManager.ESoundID.STAGE_COIN_DROP);
		// OnDestroy removes these with new delegate instances, which works because delegate
		// removal matches by target and method.
		LogicManager.EventLogicUpdate += new LogicManager.delegateVoid(LogicUpdate);
		LogicManager.EventLogicDraw += new LogicManager.delegateVoid(DrawLogic);
	}

	void OnDestroy()
	{
		LogicManager.EventLogicUpdate -= new LogicManager.delegateVoid(LogicUpdate);
		LogicManager.EventLogicDraw -= new LogicManager.delegateVoid(DrawLogic);
	}
	#endregion

	#region update
	/// <summary>
	/// In other stage states the coin freezes, but its transform is still rewritten from
	/// m_vPosition and its height recomputed by CalcPosY.
	/// </summary>
	private void LogicUpdate()
	{
		if (Level.instance.StageState == Level.EGameState.MODE_NORMAL || Level.instance.StageState == Level.EGameState.END_GAME)
		{
			switch (m_PrivateData.m_eCoinState)
			{
				// UpdateFly ends FADE_IN either when a hop finishes or, once the fly timer is
				// already zero, when the scale has reached _MaxScale.
				case ECoinState.STATE_FADE_IN:
					UpdateFly();
					UpdateScaleIn();
					break;
				case ECoinState.STATE_ACTIVE:
					UpdateActive();
					break;
				case ECoinState.STATE_BLINK:
					UpdateBlink();
					break;
				case ECoinState.STATE_FADE_OUT:
					UpdateFadeOut();
					UpdateScaleOut();
					break;
				// Both fade states share this code; only FADE_OUT_TO_POOL moves in UpdateFadeOut,
				// and UpdateScaleOut destroys the object when its timer runs out.
				case ECoinState.STATE_FADE_OUT_TO_POOL:
					UpdateFadeOut();
					UpdateScaleOut();
					break;
				case ECoinState.STATE_FALL_DOWN:
					UpdateFallDown();
					break;
			}
		}
		m_COTransform.position = m_PrivateData.m_vPosition;
		HelperClass.instance.CalcPosY(m_COTransform);
	}

	public void DrawLogic()
	{
		DrawShadow();
	}
	#endregion

	#region normalne
	/// <summary>
	/// The shadow sits under the landed coin, or is pushed along m_vVecShadow by the current arc
	/// height while flying, or by the remaining fall distance while falling.
	/// </summary>
	private void DrawShadow()
	{
		if (m_PrivateData.m_fFlyTimer <= 0)
		{
			SpriteManager.instance.DrawSpriteTS(m_PrivateData.m_vPosition + m_PrivateData.m_vVecUpShadow, m_fCoinScale * m_fShadowScale, 1.0f, _ShadowSpriteId);
		}
		else if (m_PrivateData.m_eCoinState != ECoinState.STATE_FALL_DOWN)
		{
			// Example: FlyTime 1 and 0.5 s left give t = 0.5, sin(PI * 0.5) = 1, so the shadow is
			// offset by the full amplitude (2 by default).
			float fTmpTime = 1.0f - m_PrivateData.m_fFlyTimer / FlyTime;
			float fTmpHeight = m_PrivateData.m_fCurrFlyAmplitude * Mathf.Sin(Mathf.PI * fTmpTime);
			SpriteManager.instance.DrawSpriteTS(m_PrivateData.m_vPosition + m_PrivateData.m_vVecUpShadow + m_PrivateData.m_vVecShadow * fTmpHeight, m_fCoinScale * m_fShadowScale, 1.0f, _ShadowSpriteId);
		}
		else
		{
			float fTmpDist = m_PrivateData.m_vFIDeltaPos.magnitude * (m_PrivateData.m_fFlyTimer / FlyTime);
			SpriteManager.instance.DrawSpriteTS(m_PrivateData.m_vPosition + m_PrivateData.m_vVecUpShadow + m_PrivateData.m_vVecShadow * fTmpDist, m_fCoinScale * m_fShadowScale, 1.0f, _ShadowSpriteId);
		}
	}

	/// <summary>
	/// Moves linearly from m_vFIStartPos toward start plus m_vFIDeltaPos and adds a z bump of
	/// amplitude * sin(PI * t), which is 0 at both ends.
	/// </summary>
	private void UpdateFly()
	{
		if (m_PrivateData.m_fFlyTimer > 0)
		{
			m_PrivateData.m_fFlyTimer -= LogicManager.deltaTime;
			if (m_PrivateData.m_fFlyTimer > 0)
			{
				float fTmpTime = 1.0f - m_PrivateData.m_fFlyTimer / FlyTime;
				m_PrivateData.m_vPosition = m_PrivateData.m_vFIStartPos + m_PrivateData.m_vFIDeltaPos * fTmpTime + Vector3.forward * m_PrivateData.m_fCurrFlyAmplitude * Mathf.Sin(Mathf.PI * fTmpTime);
				// If the arc dips below the bottom bound, the hop ends early at the bound; the
				// next call then takes the else-if branch.
				if (m_PrivateData.m_vPosition.z < m_PrivateData.m_vBottomRightlevelBound.z)
				{
					m_PrivateData.m_fFlyTimer = 0.0f;
					m_PrivateData.m_vPosition.z = m_PrivateData.m_vBottomRightlevelBound.z;
				}
			}
			else
			{
				m_PrivateData.m_fFlyTimer = 0.0f;
				m_PrivateData.m_vPosition = m_PrivateData.m_vFIStartPos + m_PrivateData.m_vFIDeltaPos;
				m_PrivateData.m_eCoinState = ECoinState.STATE_ACTIVE;
				// Each landing damps the fall distance; with the defaults 0.05 * 0.9 = 0.045 is
				// below MinFallDist 0.2, so no bounce follows.
				m_PrivateData.m_fCurrFallDist *= DampingFallDist;
				if (m_PrivateData.m_fCurrFallDist >= MinFallDist)
				{
					m_PrivateData.m_fCurrFlyAmplitude *= DampingFallDist;
					m_PrivateData.m_vFIStartPos = m_PrivateData.m_vPosition;
					// A bounce goes diagonally down-left or down-right at random, normalized and
					// then scaled to the current fall distance.
					if (Random.value > 0.5f)
					{
						m_PrivateData.m_vFIDeltaPos = new Vector3(1.0f, 0.0f, -1.0f);
					}
					else
					{
						m_PrivateData.m_vFIDeltaPos = new Vector3(-1.0f, 0.0f, -1.0f);
					}
					m_PrivateData.m_vFIDeltaPos.Normalize();
					m_PrivateData.m_vFIDeltaPos *= m_PrivateData.m_fCurrFallDist;
					m_PrivateData.m_fFlyTimer = FlyTime;
				}
			}
		}
		else if (m_PrivateData.m_eCoinState == ECoinState.STATE_FADE_IN && m_fCoinScale == _MaxScale)
		{
			m_PrivateData.m_eCoinState = ECoinState.STATE_ACTIVE;
		}
	}

	/// <summary>
	/// A straight linear drop with no arc. On arrival the coin turns ACTIVE and is given a diagonal
	/// hop, which UpdateActive plays through UpdateFly.
	/// </summary>
	private void UpdateFallDown()
	{
		m_PrivateData.m_fFlyTimer -= LogicManager.deltaTime;
		if (m_PrivateData.m_fFlyTimer > 0)
		{
			float fTmpTime = 1.0f - m_PrivateData.m_fFlyTimer / FlyTime;
			m_PrivateData.m_vPosition = m_PrivateData.m_vFIStartPos + m_PrivateData.m_vFIDeltaPos * fTmpTime;
		}
		else
		{
			m_PrivateData.m_vPosition = m_PrivateData.m_vFIStartPos + m_PrivateData.m_vFIDeltaPos;
			m_PrivateData.m_eCoinState = ECoinState.STATE_ACTIVE;
			m_PrivateData.m_vFIStartPos = m_PrivateData.m_vPosition;
			if (Random.value > 0.5f)
			{
				m_PrivateData.m_vFIDeltaPos = new Vector3(1.0f, 0.0f, -1.0f);
			}
			else
			{
				m_PrivateData.m_vFIDeltaPos = new Vector3(-1.0f, 0.0f, -1.0f);
			}
			m_PrivateData.m_vFIDeltaPos.Normalize();
			m_PrivateData.m_vFIDeltaPos *= m_PrivateData.m_fCurrFallDist;
			m_PrivateData.m_fFlyTimer = FlyTime;
		}
	}

	/// <summary>
	/// Example: ActiveTime 10 and BlinkingTime 5 give 5 s of steady display, then 5 s of blinking.
	/// UpdateFly keeps running so a pending bounce finishes.
	/// </summary>
	private void UpdateActive()
	{
		m_PrivateData.m_ActiveTime -= LogicManager.deltaTime;
		if (m_PrivateData.m_ActiveTime <= BlinkingTime)
		{
			m_PrivateData.m_eCoinState = ECoinState.STATE_BLINK;
		}
		UpdateFly();
		// A coin outside the level's coin mask is lost at once: it loses its collider, fades out
		// and raises EventCoinLost.
		if (!Level.instance.GetCoinMask(m_COTransform.position))
		{
			m_PrivateData.m_eCoinState = ECoinState.STATE_FADE_OUT;
			Destroy(collider);
			if (EventCoinLost != null)
			{
				EventCoinLost(this);
			}
		}
	}

	/// <summary>
	/// m_fBlend starts at 1 and PingPong turns it into a triangle wave between 0 and 1. At speed 1
	/// the alpha is at most 0.5 for blend values 1.5 to 2.5, so the coin hides for 1 s and shows
	/// for 1 s.
	/// </summary>
	private void UpdateBlink()
	{
		m_PrivateData.m_ActiveTime -= LogicManager.deltaTime;
		if (m_PrivateData.m_ActiveTime > 0)
		{
			m_PrivateData.m_fBlend += m_PrivateData.m_fBlendSpeed * LogicManager.deltaTime;
			m_vColor.a = Mathf.PingPong(m_PrivateData.m_fBlend, 1.0f);
			if (m_vColor.a <= 0.5f)
			{
				_MeshRenderer.enabled = false;
			}
			else
			{
				_MeshRenderer.enabled = true;
			}
		}
		else
		{
			m_PrivateData.m_eCoinState = ECoinState.STATE_FADE_OUT;
			m_PrivateData.m_fBlend = 1.0f;
			m_vColor.a = m_PrivateData.m_fBlend;
			_MeshRenderer.enabled = true;
			if (EventCoinLost != null)
			{
				EventCoinLost(this);
			}
			Destroy(collider);
		}
		UpdateFly();
	}

	/// <summary>
	/// Interpolates from the click position to the pool, clamped at the end. If the scale timer was
	/// 0 at the click, the guard is false from the start, so there is no division by zero.
	/// </summary>
	private void UpdateFadeOut()
	{
		if (m_PrivateData.m_eCoinState == ECoinState.STATE_FADE_OUT_TO_POOL && m_PrivateData.m_FadeToPoolTime < m_PrivateData.m_FadeToPoolTimer)
		{
			m_PrivateData.m_FadeToPoolTime += LogicManager.deltaTime;
			if (m_PrivateData.m_FadeToPoolTime > m_PrivateData.m_FadeToPoolTimer)
			{
				m_PrivateData.m_FadeToPoolTime = m_PrivateData.m_FadeToPoolTimer;
			}
			m_PrivateData.m_vPosition = m_PrivateData.m_vFIStartPos + m_PrivateData.m_vFIDeltaPos * (m_PrivateData.m_FadeToPoolTime / m_PrivateData.m_FadeToPoolTimer);
		}
	}

	/// <summary>
	/// Linear growth from 0 to _MaxScale over _ScaleTime. The timer is clamped at _ScaleTime so
	/// UpdateScaleOut can count the same value back down.
	/// </summary>
	private void UpdateScaleIn()
	{
		m_fScaleTimer += Time.deltaTime;
		if (m_fScaleTimer < _ScaleTime)
		{
			m_fCoinScale = _MaxScale * (m_fScaleTimer / _ScaleTime);
		}
		else
		{
			m_fCoinScale = _MaxScale;
			m_fScaleTimer = _ScaleTime;
		}
		m_COTransform.localScale = Vector3.one * m_fCoinScale;
	}

	/// <summary>
	/// Mirrors UpdateScaleIn from the current timer; at zero the coin destroys itself.
	/// </summary>
	private void UpdateScaleOut()
	{
		m_fScaleTimer -= Time.deltaTime;
		if (m_fScaleTimer > 0)
		{
			m_fCoinScale = _MaxScale * (m_fScaleTimer / _ScaleTime);
		}
		else
		{
			m_fCoinScale = 0.0f;
			Destroy(gameObject);
		}
		m_COTransform.localScale = Vector3.one * m_fCoinScale;
	}

	/// <summary>
	/// The coin jumps to vLevelBoundMax, keeping its own x, at full scale, and falls straight back
	/// to where it was.
	/// </summary>
	public void SetFallingOutScreen(Vector3 vLevelBoundMax)
	{
		m_fCoinScale = _MaxScale;
		m_fScaleTimer = _ScaleTime;
		m_COTransform.localScale = Vector3.one * m_fCoinScale;
		m_PrivateData.m_vFIStartPos = vLevelBoundMax;
		m_PrivateData.m_vFIStartPos.x = m_PrivateData.m_vPosition.x;
		m_PrivateData.m_vFIDeltaPos = m_PrivateData.m_vPosition - m_PrivateData.m_vFIStartPos;
		m_PrivateData.m_vPosition = m_PrivateData.m_vFIStartPos;
		m_COTransform.position = m_PrivateData.m_vPosition;
		m_PrivateData.m_eCoinState = ECoinState.STATE_FALL_DOWN;
	}

	public void SetMoney(float fMoney)
	{
		m_PrivateData.m_fMoney = fMoney;
	}

	/// <summary>
	/// The throw offset is perpendicular to the spline in the xz plane. Above the bottom bound the
	/// side is random. Otherwise the side with non-negative z is taken, for example direction
	/// (1,0,0) gives (0,0,1). It is then scaled to a random length between MinThrowDist and
	/// MaxThrowDist and turned by up to 45 degrees either way.
	/// </summary>
	public void SetSplineDir(Vector3 vSplineDir)
	{
		vSplineDir.y = 0.0f;
		if (m_PrivateData.m_vPosition.z > m_PrivateData.m_vBottomRightlevelBound.z)
		{
			if (Random.value >= 0.5f)
			{
				m_PrivateData.m_vFIDeltaPos.x = -vSplineDir.z;
				m_PrivateData.m_vFIDeltaPos.z = vSplineDir.x;
			}
			else
			{
				m_PrivateData.m_vFIDeltaPos.x = vSplineDir.z;
				m_PrivateData.m_vFIDeltaPos.z = -vSplineDir.x;
			}
		}
		else if (vSplineDir.x <= 0)
		{
			m_PrivateData.m_vFIDeltaPos.x = vSplineDir.z;
			m_PrivateData.m_vFIDeltaPos.z = -vSplineDir.x;
		}
		else
		{
			m_PrivateData.m_vFIDeltaPos.x = -vSplineDir.z;
			m_PrivateData.m_vFIDeltaPos.z = vSplineDir.x;
		}
		m_PrivateData.m_vFIDeltaPos.Normalize();
		m_PrivateData.m_vFIDeltaPos *= Random.Range(MinThrowDist, MaxThrowDist);
		m_PrivateData.m_vFIDeltaPos = Quaternion.Euler(0.0f, Random.Range(-45.0f, 45.0f), 0.0f) * m_PrivateData.m_vFIDeltaPos;
		m_PrivateData.m_vFIDeltaPos.y = 0.0f;
	}

	/// <summary>
	/// The instance is parented to the coin, using the prefab's world position as its local offset;
	/// EvMouseLBClick destroys it.
	/// </summary>
	public void CreateTutorial(GameObject goAnimPressCoin)
	{
		if (goAnimPressCoin)
		{
			m_GOTutorial = Instantiate(goAnimPressCoin, m_COTransform.position, Quaternion.identity) as GameObject;
			m_GOTutorial.transform.parent = m_COTransform;
			m_GOTutorial.transform.localPosition = goAnimPressCoin.transform.position;
			m_GOTutorial.transform.localScale = goAnimPressCoin.transform.localScale;
		}
	}

	public void SetActiveTime(float fActiveTime)
	{
		ActiveTime = fActiveTime;
		m_PrivateData.m_ActiveTime = fActiveTime;
	}

	/// <summary>
	/// Zeroing m_ActiveTime makes further clicks and EvEndBonusStage do nothing. The coin flies to
	/// the pool while shrinking, and coins at _CoinMaxValue or more get the larger effect.
	/// </summary>
	public void EvMouseLBClick()
	{
		if (m_PrivateData.m_ActiveTime > 0)
		{
			m_PrivateData.m_FadeToPoolTimer = m_fScaleTimer;
			m_PrivateData.m_FadeToPoolTime = 0.0f;
			m_PrivateData.m_ActiveTime = 0.0f;
			m_PrivateData.m_eCoinState = ECoinState.STATE_FADE_OUT_TO_POOL;
			m_PrivateData.m_vFIStartPos = m_PrivateData.m_vPosition;
			m_PrivateData.m_vFIDeltaPos = Level.instance.GOMainGemsPool.transform.position - m_PrivateData.m_vFIStartPos;
			if (m_GOTutorial)
			{
				Destroy(m_GOTutorial);
				m_GOTutorial = null;
			}
			if (m_PrivateData.m_fMoney < CoinsManager.instance._CoinMaxValue)
			{
				FxManager.instance.EmitFx(FxManager.EFxId.COIN_TAKE, m_COTransform.position);
			}
			else
			{
				FxManager.instance.EmitFx(FxManager.EFxId.COIN_TAKE_100, m_COTransform.position);
			}
			SoundManager.instance.PlaySound(SoundManager.ESoundID.STAGE_COIN_TAKE);
			Destroy(collider);
			if (EventCoinPressed != null)
			{
				EventCoinPressed(this);
			}
		}
	}

	/// <summary>
	/// Ends the coin as a loss, the same way as when the blinking runs out.
	/// </summary>
	public void EvEndBonusStage()
	{
		if (m_PrivateData.m_ActiveTime > 0)
		{
			m_PrivateData.m_eCoinState = ECoinState.STATE_FADE_OUT;
			m_PrivateData.m_fBlend = 1.0f;
			m_vColor.a = m_PrivateData.m_fBlend;
			_MeshRenderer.enabled = true;
			if (EventCoinLost != null)
			{
				EventCoinLost(this);
			}
			Destroy(collider);
		}
	}

	public void Save(string strCoinName)
	{
		JellyPrefs.SaveObject(strCoinName, m_PrivateData);
	}

	/// <summary>
	/// m_fScaleTimer is not part of PrivateData. Loaded coins past FADE_IN therefore jump to full
	/// scale, while FADE_IN coins keep Awake's zero scale and grow in again.
	/// </summary>
	public void LoadCoin(string strCoinName)
	{
		m_PrivateData = JellyPrefs.LoadObject(strCoinName, typeof(PrivateData)) as PrivateData;
		m_COTransform.position = m_PrivateData.m_vPosition;
		if (m_PrivateData.m_eCoinState != ECoinState.STATE_FADE_IN)
		{
			m_fCoinScale = _MaxScale;
			m_fScaleTimer = _ScaleTime;
			m_COTransform.localScale = Vector3.one * m_fCoinScale;
		}
	}
	#endregion
}
