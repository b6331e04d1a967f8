/*
 * Runs one enemy that walks a spline path. Each logic tick, MyLogicUpdate counts down the slow and
 * laser timers and then runs the handler for the current state: walking, a flying jump, a short
 * stop to catch a gem, a tesla stun or the death animation. Weapons call the Ev*Hit methods, which
 * lower m_fDestArmor; at zero the kill goes through EvKilled and EndKilled, which drop carried
 * gems and hand the monster back to MonsterManager. All saveable state lives in PrivateData: Save
 * and Load pass it through JellyPrefs, and ResetData replaces it when a pooled object is reused.
 * The body texture is a region of a SpriteManager atlas picked by UV offset and scale, and the
 * EnableTexture* methods choose it by priority: tesla first, then slow, then gems or normal, with
 * the laser flash shown over all but tesla.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Stage/Monster")]
public class Monster : MonoBehaviour
{
	#region Types
	public enum EMonsterType
	{
		MONSTER_RED = 0,
		MONSTER_BLUE,
		MONSTER_NORMAL,
	}

	/// <summary>
	/// UpdateState runs a different handler for each value. MOVING is 0, so a fresh PrivateData
	/// starts the monster walking.
	/// </summary>
	public enum EMonsterState
	{
		MOVING = 0,
		FLYING,			//	thrown out of the wave daddy or shot by a cannon
		TAKING_GEM,
		HIT_BY_TESLA,
		ANIM_DIE,
	}

	//	indexes of _SpriteIds
	public enum ESprite
	{
		NORMAL = 0,
		GEMS,
		SLOW,
		TESLA,
		LASER,
	}

	/// <summary>
	/// Holds everything Save writes and Load restores. Because it is a class, Load keeps the passed
	/// object itself as the live state, and ResetData discards it by creating a new one.
	/// </summary>
	[System.Serializable]
	public class PrivateData
	{
		public EMonsterState	m_eMonsterState;
		public EMonsterState	m_ePrevState;			//	state to go back to after tesla
		public bool				m_bIsBoss;
		public bool				m_bIsKilled;
		public bool				m_bVisible = true;
		public bool				m_bHasPassedPool;
		public bool				m_bHasPowerUp;
		/// <summary>
		/// Current health, counting down from Armor. Zero or less means Hit, the tesla stun and the
		/// tornado no longer affect the monster.
		/// </summary>
		public float			m_fDestArmor;
		public float			m_fExtraArmor = 1.0f;
		public float			m_fExtraArmorAdditive;
		/// <summary>
		/// Countdown of the TAKING_GEM pause in seconds; Load zeroes it.
		/// </summary>
		public float			m_fTimer;
		public float			m_fTeslaTimer;
		public float			m_fLaserTimer;
		public float			m_fSlowTimer;
		/// <summary>
		/// Fraction of _Speed taken away while m_fSlowTimer runs; UpdateMoving clamps it to 0..1.
		/// </summary>
		public float			m_fSlow;
		/// <summary>
		/// Normalized place along m_COSpline: 0 at its start, 1 at its end.
		/// </summary>
		public float			m_fSplinePos;
		public float			m_fMonsterDestroyMoney;
		public int				m_nWaveID;
		public int				m_nNumGems;
		public string			m_strParentName = "";
		public string			m_strSplineName = "";
		public Vector3			m_vPathOffset;			//	distance from the path, walked back while moving
		public Vector3			m_vFlyStart;
		public Vector3			m_vFlyDest;
		public float			m_fFlyTimer;
		public float			m_fFlyTime;
		public float			m_fFlyHeight;
		public float			m_fFlyDestSplinePos;
	}

	//	a gem carried by a monster
	public class GemTaken
	{
		public GameObject		m_GOGemTaken;
		public Gem				m_COGemTaken;
		public GemsPool			m_COPool;
		public EMonsterState	m_ePrevGameState;

		/// <summary>
		/// Captures the monster's state before TakeGem changes it, so TakeGem can tell whether the
		/// monster was walking, and tells the gem it has been caught.
		/// </summary>
		public GemTaken(Monster coMonster, GameObject goGem, GemsPool coPool)
		{
			m_GOGemTaken = goGem;
			m_COGemTaken = goGem.GetComponent<Gem>();
			m_COPool = coPool;
			m_ePrevGameState = coMonster.m_PrivateData.m_eMonsterState;
			m_COGemTaken.EvMonsterCatch(coMonster);
		}
	}
	#endregion Types

	#region Members
	public EMonsterType _MonsterType = EMonsterType.MONSTER_RED;
	public float _Speed = 1.0f;					//	units per second along the path
	public float _Armor = 10.0f;
	public float _Radius = 0.25f;
	public SoundManager.ESoundID SfxHit = SoundManager.ESoundID.ENEMY_NORMAL_HIT;
	public SoundManager.ESoundID _SfxDie = SoundManager.ESoundID.ENEMY_NORMAL_DIE;
	public FxManager.EFxId _FxDie = FxManager.EFxId.NONE;
	public int[] _SpriteIds = new int[0];		//	SpriteManager sprites of the body texture, by ESprite (-1 or missing: keep the texture)
	public int _ShadowSpriteId = -1;
	public float _ShadowScale = 1.0f;
	public GameObject _GOMonster;
	public SkinnedMeshRenderer _SkinnedMeshBody;

	/// <summary>
	/// Stun length in seconds. Every tesla hit restarts the stun at this full value.
	/// </summary>
	protected float TIME_HIT_BY_TESLA = 1.0f;
	private const float TIME_HIT_BY_LASER = 0.2f;
	private const float TIME_TAKING_GEM = 0.2f;
	/// <summary>
	/// Duration and arc height of the jump out of the wave in InitEnterData. The height goes into
	/// the draw offset along z, not into the logical position.
	/// </summary>
	private const float TIME_ENTERING = 0.5f;
	private const float ENTER_JUMP_Z = 0.5f;
	private const string ANIM_DEAD = "Dead";

	/// <summary>
	/// ResetData replaces this with a new object and Load with the passed one, so any reference
	/// kept to the old object goes stale.
	/// </summary>
	protected PrivateData m_PrivateData = new PrivateData();
	/// <summary>
	/// Gems being carried. The base class holds at most one (see TakeGem), and a non-empty list
	/// selects the GEMS texture.
	/// </summary>
	protected List<GemTaken> m_vGemsTaken = new List<GemTaken>();
	protected Transform m_COTransform;
	protected Wave m_COParentWave;
	protected Vector3 m_vOffsetForFX;
	protected float m_fRadius;
	protected bool m_bCanUpdate;

	private RNS m_COSpline;
	/// <summary>
	/// Logical ground position used for the visibility test, the shadow, the gizmo and the death
	/// effect. The transform gets m_vDrawOffset added on top.
	/// </summary>
	private Vector3 m_vPosition;
	/// <summary>
	/// Visual lift during a jump. Only z is set, and UpdateFlying zeroes it when the jump lands.
	/// </summary>
	private Vector3 m_vDrawOffset;
	private GameObject m_GOPowerUp;
	private Animation m_COAnimation;
	private Material m_COMaterial;
	private ScaleObjFromZero m_COScaleFromZero;
	/// <summary>
	/// Set by Load so that Start skips GameStatus.EvCreateMonster for a monster restored from a
	/// save.
	/// </summary>
	private bool m_bLoaded;
	#endregion Members

	#region Properties
	public EMonsterType MonsterType { get { return _MonsterType; } }
	public Vector3 Position { get { return m_vPosition; } }
	/// <summary>
	/// Includes the jump lift, unlike Position.
	/// </summary>
	public Vector3 DrawPos { get { return m_COTransform.position; } }
	public float SplinePos { get { return m_PrivateData.m_fSplinePos; } }
	public float DestArmor { get { return m_PrivateData.m_fDestArmor; } }
	public int NumHoldingGems { get { return m_vGemsTaken.Count; } }
	public bool HasGems { get { return m_vGemsTaken.Count > 0; } }
	public ScaleObjFromZero COScaleFromZero { get { return m_COScaleFromZero; } }
	protected bool IsSlowActive { get { return m_PrivateData.m_fSlowTimer > 0.0f; } }
	/// <summary>
	/// Full health is _Armor scaled by m_fExtraArmor plus m_fExtraArmorAdditive; for example 10 *
	/// 1.5 + 5 = 20.
	/// </summary>
	protected float Armor { get { return _Armor * m_PrivateData.m_fExtraArmor + m_PrivateData.m_fExtraArmorAdditive; } }

	public virtual float Radius
	{
		get { return m_fRadius; }
		set { m_fRadius = value; }
	}

	public virtual SoundManager.ESoundID sfxHit
	{
		get { return SfxHit; }
	}

	public RNS Spline
	{
		get { return m_COSpline; }
		set
		{
			m_COSpline = value;
			// The name is kept so that Load can find the spline again with GameObject.Find.
			m_PrivateData.m_strSplineName = value.name;
		}
	}

	public Wave ParentWave
	{
		get { return m_COParentWave; }
		set
		{
			m_COParentWave = value;
			m_PrivateData.m_strParentName = value.name;
		}
	}

	public GameObject GOPowerUp
	{
		get { return m_GOPowerUp; }
		set { m_GOPowerUp = value; }
	}

	public float MonsterDestroyMoney
	{
		get { return m_PrivateData.m_fMonsterDestroyMoney; }
		set { m_PrivateData.m_fMonsterDestroyMoney = value; }
	}

	public int WaveID
	{
		get { return m_PrivateData.m_nWaveID; }
		set { m_PrivateData.m_nWaveID = value; }
	}

	public bool IsBoss
	{
		get { return m_PrivateData.m_bIsBoss; }
		set { m_PrivateData.m_bIsBoss = value; }
	}

	public bool HasPassedPool
	{
		get { return m_PrivateData.m_bHasPassedPool; }
		set { m_PrivateData.m_bHasPassedPool = value; }
	}

	//	armour multiplier (1 = as set in the Inspector); resets the health
	public float ExtraArmor
	{
		get { return m_PrivateData.m_fExtraArmor; }
		set
		{
			m_PrivateData.m_fExtraArmor = value;
			m_PrivateData.m_fDestArmor = Armor;
		}
	}

	public float ExtraArmorAdditive
	{
		get { return m_PrivateData.m_fExtraArmorAdditive; }
		set
		{
			m_PrivateData.m_fExtraArmorAdditive = value;
			m_PrivateData.m_fDestArmor = Armor;
		}
	}
	#endregion Properties

	#region Methods
	//-----------------------------------------------------------------------------
	// Awake
	//-----------------------------------------------------------------------------
	public virtual void Awake()
	{
		m_COTransform = transform;
		m_COScaleFromZero = GetComponent<ScaleObjFromZero>();
		// Looks for the Animation under _GOMonster when that is set, otherwise under this object.
		m_COAnimation = _GOMonster ? _GOMonster.GetComponentInChildren<Animation>() : GetComponentInChildren<Animation>();
		if (_SkinnedMeshBody)
		{
			// Reading .material gives this renderer its own material instance, so the UV changes
			// made by InitUV affect only this monster.
			m_COMaterial = _SkinnedMeshBody.material;
		}
		m_fRadius = _Radius;
		m_PrivateData.m_fDestArmor = Armor;
		m_vPosition = m_COTransform.position;
	}

	//-----------------------------------------------------------------------------
	// Start - the monster is updated by MonsterManager from now on
	//-----------------------------------------------------------------------------
	public virtual void Start()
	{
		m_bCanUpdate = true;
		// A monster restored by Load is not reported as newly created.
		if (!m_bLoaded)
		{
			GameStatus.instance.EvCreateMonster(this);
		}
	}

	//-----------------------------------------------------------------------------
	// ResetData - a pooled monster comes back as a copy of the prefab coMonster
	//-----------------------------------------------------------------------------
	public void ResetData(Monster coMonster, ScaleObjFromZero coScaleFromZero)
	{
		// Copies the prefab's Inspector settings, so a pooled object can come back as a different
		// kind of monster.
		_MonsterType = coMonster._MonsterType;
		_Speed = coMonster._Speed;
		_Armor = coMonster._Armor;
		_Radius = coMonster._Radius;
		SfxHit = coMonster.SfxHit;
		_SfxDie = coMonster._SfxDie;
		_FxDie = coMonster._FxDie;
		_SpriteIds = coMonster._SpriteIds;
		_ShadowSpriteId = coMonster._ShadowSpriteId;
		_ShadowScale = coMonster._ShadowScale;
		if (_SkinnedMeshBody && coMonster._SkinnedMeshBody)
		{
			_SkinnedMeshBody.sharedMesh = coMonster._SkinnedMeshBody.sharedMesh;
			// Destroys this monster's own material before swapping in the prefab's shared one;
			// reading .material again then makes a fresh instance of it.
			Destroy(m_COMaterial);
			_SkinnedMeshBody.sharedMaterial = coMonster._SkinnedMeshBody.sharedMaterial;
			m_COMaterial = _SkinnedMeshBody.material;
		}

		// A new PrivateData clears every timer, flag and spline position, sets the state back to
		// MOVING and m_fExtraArmor back to 1.
		m_PrivateData = new PrivateData();
		m_PrivateData.m_fDestArmor = Armor;
		m_vGemsTaken.Clear();
		m_GOPowerUp = null;
		m_fRadius = _Radius;
		m_vPosition = m_COTransform.position;
		m_vDrawOffset = Vector3.zero;
		m_bLoaded = false;
		m_bCanUpdate = true;

		if (m_COAnimation)
		{
			m_COAnimation.Play();
		}
		SetAnimSpeed(1.0f);
		EnableTextureGems(false);
		//	CreateMonster has set the full scale: OnEnable of ScaleObjFromZero grows it from zero again
		m_COScaleFromZero._ScaleTime = coScaleFromZero._ScaleTime;
		m_COScaleFromZero.enabled = false;
		m_COScaleFromZero.enabled = true;

		// Reported here and not in Start, because Unity runs Start only once per component and a
		// reused monster never gets it again.
		GameStatus.instance.EvCreateMonster(this);
	}

	//-----------------------------------------------------------------------------
	// MyLogicUpdate - called by MonsterManager (LogicManager), not by Unity
	//-----------------------------------------------------------------------------
	public virtual void MyLogicUpdate()
	{
		// Logic stops in any stage state other than MODE_NORMAL or END_GAME, and once
		// DestroyAndRemoveFromManager or EvEndGame has cleared m_bCanUpdate.
		if (!m_bCanUpdate ||
			(Level.instance.StageState != Level.EGameState.MODE_NORMAL && Level.instance.StageState != Level.EGameState.END_GAME))
		{
			return;
		}

		UpdateState(LogicManager.deltaTime);
	}

	//-----------------------------------------------------------------------------
	// UpdateEntering - moves a just spawned monster by the part of the frame it already lived
	//-----------------------------------------------------------------------------
	public void UpdateEntering(float fDeltaTime)
	{
		// Unlike MyLogicUpdate, this ignores m_bCanUpdate and the stage state.
		UpdateState(fDeltaTime);
	}

	//-----------------------------------------------------------------------------
	// UpdateState
	//-----------------------------------------------------------------------------
	private void UpdateState(float fDeltaTime)
	{
		// Slow and laser timers do not run during the death animation.
		if (m_PrivateData.m_eMonsterState != EMonsterState.ANIM_DIE)
		{
			UpdateEffects(fDeltaTime);
		}

		switch (m_PrivateData.m_eMonsterState)
		{
			case EMonsterState.MOVING:			UpdateMoving(fDeltaTime);	break;
			case EMonsterState.FLYING:			UpdateFlying(fDeltaTime);	break;
			case EMonsterState.TAKING_GEM:		UpdateTakingGems();			break;
			case EMonsterState.HIT_BY_TESLA:	UpdateTesla(fDeltaTime);	break;
			case EMonsterState.ANIM_DIE:		UpdateAnimDie();			break;
		}
	}

	//-----------------------------------------------------------------------------
	// UpdateEffects - slow and laser flash wear off
	//-----------------------------------------------------------------------------
	private void UpdateEffects(float fDeltaTime)
	{
		if (m_PrivateData.m_fSlowTimer > 0.0f)
		{
			m_PrivateData.m_fSlowTimer -= fDeltaTime;
			if (m_PrivateData.m_fSlowTimer <= 0.0f)
			{
				m_PrivateData.m_fSlowTimer = 0.0f;
				// The strength is cleared together with the timer, so the next cloud starts from
				// its own value instead of the maximum with the old one.
				m_PrivateData.m_fSlow = 0.0f;
				EnableTextureSlow(false);
			}
		}

		if (m_PrivateData.m_fLaserTimer > 0.0f)
		{
			m_PrivateData.m_fLaserTimer -= fDeltaTime;
			// During a stun the texture is left alone; UpdateTesla restores it when the stun ends.
			if (m_PrivateData.m_fLaserTimer <= 0.0f && m_PrivateData.m_eMonsterState != EMonsterState.HIT_BY_TESLA)
			{
				EnableTextureTesla(false);		//	back to the slow / gems / normal texture
			}
		}
	}

	//-----------------------------------------------------------------------------
	// UpdateMoving - walks the spline, at its end the spline object gets onMonsterReachEndPath
	//-----------------------------------------------------------------------------
	private void UpdateMoving(float fDeltaTime)
	{
		// Distance this tick in world units. With _Speed 2, m_fSlow 0.5 and a 0.1 s tick, the step
		// is 2 * 0.5 * 0.1 = 0.1 units; on a spline with MaxDistance 10 that adds 0.01 to
		// m_fSplinePos. The sideways offset left by a landing shrinks by the same distance, so the
		// monster drifts back onto the path as it walks.
		float fStep = _Speed * (1.0f - Mathf.Clamp01(m_PrivateData.m_fSlow)) * fDeltaTime;
		m_PrivateData.m_fSplinePos += fStep / m_COSpline.MaxDistance;
		m_PrivateData.m_vPathOffset = Vector3.MoveTowards(m_PrivateData.m_vPathOffset, Vector3.zero, fStep);

		if (m_PrivateData.m_fSplinePos >= 1.0f)
		{
			m_PrivateData.m_fSplinePos = 1.0f;
			//	GoToRandPath / MonsterCannon may send the monster further (SetPath / ShootMonster)
			m_COSpline.gameObject.SendMessage("onMonsterReachEndPath", this, SendMessageOptions.DontRequireReceiver);
			// The receiver may have given the monster a new spline at position 0 or started a
			// flight, so the end of the path is handled only if the monster is still at 1 and
			// still walking.
			if (m_PrivateData.m_fSplinePos >= 1.0f && m_PrivateData.m_eMonsterState == EMonsterState.MOVING)
			{
				EvReachEndPath();
				return;
			}
		}

		// Skipped when the receiver made the monster fly; UpdateFlying places it from the next
		// tick on.
		if (m_PrivateData.m_eMonsterState == EMonsterState.MOVING)
		{
			UpdatePosition();
		}
	}

	//-----------------------------------------------------------------------------
	// UpdateFlying - a jump along a line with a bow up the screen (+z), lands on its spline
	//-----------------------------------------------------------------------------
	private void UpdateFlying(float fDeltaTime)
	{
		m_PrivateData.m_fFlyTimer += fDeltaTime;
		// Normalized flight progress; a flight time of zero or less lands at once. With m_fFlyTime
		// 0.5 and 0.25 s gone, fTime is 0.5, the sine is 1 and the drawn lift is the full
		// m_fFlyHeight; the lift is 0 at take-off and at landing.
		float fTime = m_PrivateData.m_fFlyTime > 0.0f ? Mathf.Clamp01(m_PrivateData.m_fFlyTimer / m_PrivateData.m_fFlyTime) : 1.0f;

		m_vPosition = Vector3.Lerp(m_PrivateData.m_vFlyStart, m_PrivateData.m_vFlyDest, fTime);
		HelperClass.instance.CalcPosY(ref m_vPosition);
		m_vDrawOffset.z = Mathf.Sin(fTime * Mathf.PI) * m_PrivateData.m_fFlyHeight;

		if (fTime >= 1.0f)
		{
			m_vDrawOffset = Vector3.zero;
			m_PrivateData.m_fSplinePos = m_PrivateData.m_fFlyDestSplinePos;
			// The landing point can lie off the spline (InitEnterData turns it), so the gap is
			// kept as a flat path offset that UpdateMoving walks back to zero.
			m_PrivateData.m_vPathOffset = m_PrivateData.m_vFlyDest - m_COSpline.GetPosition(m_PrivateData.m_fFlyDestSplinePos);
			m_PrivateData.m_vPathOffset.y = 0.0f;
			m_PrivateData.m_eMonsterState = EMonsterState.MOVING;
		}
		ApplyPosition();
	}

	//-----------------------------------------------------------------------------
	// UpdateTakingGems - stops for a moment while catching the gem
	//-----------------------------------------------------------------------------
	public virtual void UpdateTakingGems()
	{
		m_PrivateData.m_fTimer -= LogicManager.deltaTime;
		if (m_PrivateData.m_fTimer <= 0.0f)
		{
			m_PrivateData.m_fTimer = 0.0f;
			// Goes straight back to MOVING, since TakeGem enters this state only from MOVING.
			m_PrivateData.m_eMonsterState = EMonsterState.MOVING;
		}
	}

	//-----------------------------------------------------------------------------
	// UpdateTesla - stunned
	//-----------------------------------------------------------------------------
	private void UpdateTesla(float fDeltaTime)
	{
		m_PrivateData.m_fTeslaTimer -= fDeltaTime;
		if (m_PrivateData.m_fTeslaTimer <= 0.0f)
		{
			m_PrivateData.m_fTeslaTimer = 0.0f;
			// Resumes the state the first hit interrupted; for example, FLYING continues the jump
			// where it stopped.
			m_PrivateData.m_eMonsterState = m_PrivateData.m_ePrevState;
			EnableTextureTesla(false);
		}
	}

	//-----------------------------------------------------------------------------
	// UpdateAnimDie
	//-----------------------------------------------------------------------------
	protected virtual void UpdateAnimDie()
	{
		// Checked each tick until the Dead clip stops. EndKilled then runs once, because
		// DestroyAndRemoveFromManager clears m_bCanUpdate.
		if (!m_COAnimation.IsPlaying(ANIM_DEAD))
		{
			MonsterManager.instance.EvMonsterEndDying(this);
			EndKilled();
		}
	}

	//-----------------------------------------------------------------------------
	// UpdatePosition
	//-----------------------------------------------------------------------------
	private void UpdatePosition()
	{
		m_vPosition = m_COSpline.GetPosition(m_PrivateData.m_fSplinePos) + m_PrivateData.m_vPathOffset;
		HelperClass.instance.CalcPosY(ref m_vPosition);
		ApplyPosition();
	}

	private void ApplyPosition()
	{
		m_COTransform.position = m_vPosition + m_vDrawOffset;

		Vector3 vLeftTop = Level.instance.LeftTopScreenBound;
		Vector3 vRightBottom = Level.instance.RightBottomScreenBound;
		// Visibility uses the ground point, not the lifted draw position. The top bound has the
		// larger z, so z must lie between RightBottom.z and LeftTop.z. TakeGem refuses gems while
		// the monster is off screen.
		m_PrivateData.m_bVisible = m_vPosition.x >= vLeftTop.x && m_vPosition.x <= vRightBottom.x &&
								   m_vPosition.z <= vLeftTop.z && m_vPosition.z >= vRightBottom.z;
	}

	//-----------------------------------------------------------------------------
	// Draw - shadow under the monster (called by MonsterManager after the logic)
	//-----------------------------------------------------------------------------
	public virtual void Draw()
	{
		if (_ShadowSpriteId >= 0)
		{
			// Drawn at the ground position without the jump lift, so the shadow stays on the
			// ground under a flying monster.
			SpriteManager.instance.DrawSpriteTS(m_vPosition, _ShadowScale, 1.0f, _ShadowSpriteId);
		}
	}

	//-----------------------------------------------------------------------------
	// InitEnterData - thrown out of the wave daddy: x = angle (deg) around the path start, y = landing spline pos
	//-----------------------------------------------------------------------------
	public void InitEnterData(Vector2 vAngleForce)
	{
		float fDestPos = Mathf.Clamp01(vAngleForce.y);
		Vector3 vStart = m_COTransform.position;
		// Turns the vector from the current position to the landing point on the spline by x
		// degrees around the vertical axis. An angle of 0 lands exactly on the spline; other
		// angles land beside it, and the difference becomes the path offset.
		Vector3 vDest = vStart + Quaternion.Euler(0.0f, vAngleForce.x, 0.0f) * (m_COSpline.GetPosition(fDestPos) - vStart);
		StartFlying(vStart, vDest, fDestPos, TIME_ENTERING, ENTER_JUMP_Z);
	}

	//-----------------------------------------------------------------------------
	// ShootMonster - MonsterCannon shoots the monster onto goPath
	//-----------------------------------------------------------------------------
	public void ShootMonster(GameObject goPath, float fSplinePos, float fSpread, float fMaxZ, float fFlyTime)
	{
		// Goes through the Spline property so that the spline's name is saved too.
		Spline = goPath.GetComponentInChildren<RNS>();
		// Random landing spot: fSplinePos 0.5 with fSpread 0.1 gives a position between 0.4 and
		// 0.6, then clamped to 0..1.
		float fDestPos = Mathf.Clamp01(fSplinePos + Random.Range(-fSpread, fSpread));
		StartFlying(m_vPosition, m_COSpline.GetPosition(fDestPos), fDestPos, fFlyTime, fMaxZ);
	}

	private void StartFlying(Vector3 vStart, Vector3 vDest, float fDestSplinePos, float fTime, float fHeight)
	{
		m_PrivateData.m_vFlyStart = vStart;
		m_PrivateData.m_vFlyDest = vDest;
		m_PrivateData.m_fFlyDestSplinePos = fDestSplinePos;
		// Set at take-off, so SplinePos already reports the landing position during the flight.
		m_PrivateData.m_fSplinePos = fDestSplinePos;
		m_PrivateData.m_fFlyTime = fTime;
		m_PrivateData.m_fFlyHeight = fHeight;
		m_PrivateData.m_fFlyTimer = 0.0f;
		m_PrivateData.m_eMonsterState = EMonsterState.FLYING;
	}

	//-----------------------------------------------------------------------------
	// SetPath - GoToRandPath sends the monster on from the end of its path
	//-----------------------------------------------------------------------------
	public void SetPath(GameObject goPath, bool bRestoreHealth)
	{
		Spline = goPath.GetComponentInChildren<RNS>();
		// Restarts at the beginning of the new spline; the path offset is kept and walked off as
		// usual.
		m_PrivateData.m_fSplinePos = 0.0f;
		if (bRestoreHealth)
		{
			RestoreHealth();
		}
	}

	//-----------------------------------------------------------------------------
	// RestoreHealth
	//-----------------------------------------------------------------------------
	public virtual void RestoreHealth()
	{
		m_PrivateData.m_fDestArmor = Armor;
	}

	//-----------------------------------------------------------------------------
	// SetAnimWalkNormalizedTime
	//-----------------------------------------------------------------------------
	public virtual void SetAnimWalkNormalizedTime(float fNormalizedTime)
	{
		if (m_COAnimation && m_COAnimation.clip)
		{
			// Acts only on the Animation's default clip.
			m_COAnimation[m_COAnimation.clip.name].normalizedTime = fNormalizedTime;
		}
	}

	//-----------------------------------------------------------------------------
	// TakeGem - a normal monster carries one gem
	//-----------------------------------------------------------------------------
	public virtual bool TakeGem(GameObject goGem, GemsPool coPool)
	{
		// Refuses when there is no gem, or the monster is dying, off screen or already carrying
		// one.
		if (!goGem || m_PrivateData.m_bIsKilled || !m_PrivateData.m_bVisible || m_vGemsTaken.Count > 0)
		{
			return false;
		}

		// Built before any state change, so it records the state the monster was in.
		GemTaken COGemTaken = new GemTaken(this, goGem, coPool);
		m_vGemsTaken.Add(COGemTaken);
		EnableTextureGems(true);

		// Only a walking monster pauses to catch the gem; a flying or stunned one keeps its
		// current state.
		if (COGemTaken.m_ePrevGameState == EMonsterState.MOVING)
		{
			m_PrivateData.m_eMonsterState = EMonsterState.TAKING_GEM;
			m_PrivateData.m_fTimer = TIME_TAKING_GEM;
		}
		return true;
	}

	//-----------------------------------------------------------------------------
	// DropGems - killed: the gems fall where the monster was
	//-----------------------------------------------------------------------------
	protected virtual void DropGems()
	{
		foreach (GemTaken COGem in m_vGemsTaken)
		{
			// Each gem's own pool is told first, then the gem itself.
			COGem.m_COPool.onMonsterDropGem(COGem.m_GOGemTaken, COGem.m_COGemTaken);
			COGem.m_COGemTaken.EvMonsterDrop();
		}
		m_vGemsTaken.Clear();
	}

	//-----------------------------------------------------------------------------
	// RemoveGems - the monster leaves the stage (restart): carried gems go back to their pool
	//-----------------------------------------------------------------------------
	public void RemoveGems()
	{
		foreach (GemTaken COGem in m_vGemsTaken)
		{
			// Skips gems whose object has already been destroyed.
			if (!COGem.m_GOGemTaken)
			{
				continue;
			}
			COGem.m_COPool.AddGem(COGem.m_GOGemTaken);
			// A gem that is still not IN_THE_POOL after AddGem is destroyed outright.
			if (COGem.m_COGemTaken.GemState != Gem.EGemState.IN_THE_POOL)
			{
				COGem.m_COGemTaken.EvDestroyed();
				Destroy(COGem.m_GOGemTaken);
			}
		}
		m_vGemsTaken.Clear();
		EnableTextureGems(false);
	}

	//-----------------------------------------------------------------------------
	// Hit - returns true when this hit killed the monster
	//-----------------------------------------------------------------------------
	public bool Hit(float fPower)
	{
		// Does nothing once the monster is dying or out of health, so a second killing hit cannot
		// run EvKilled again. Example: with 3 armour left, a power of 5 gives -2, which is clamped
		// to 0; EvKilled runs and true is returned.
		if (m_PrivateData.m_bIsKilled || m_PrivateData.m_fDestArmor <= 0.0f)
		{
			return false;
		}

		m_PrivateData.m_fDestArmor -= fPower;
		if (m_PrivateData.m_fDestArmor > 0.0f)
		{
			return false;
		}

		m_PrivateData.m_fDestArmor = 0.0f;
		EvKilled();
		return true;
	}

	public bool EvHitByBullet(float fPower)
	{
		return Hit(fPower);
	}

	public bool EvHitByBullet(float fPower, float fSlowTime, float fSlow)
	{
		if (Hit(fPower))
		{
			return true;
		}
		// The slow is applied only when the hit did not kill.
		EvStayInSlowCloud(fSlowTime, fSlow);
		return false;
	}

	//-----------------------------------------------------------------------------
	// EvHitByTesla - stuns for TIME_HIT_BY_TESLA
	//-----------------------------------------------------------------------------
	public bool EvHitByTesla(float fPower)
	{
		if (Hit(fPower))
		{
			return true;
		}
		// Hit also returns false for a monster that was already dead, so that case is checked
		// again before stunning.
		if (m_PrivateData.m_bIsKilled || m_PrivateData.m_fDestArmor <= 0.0f)
		{
			return false;
		}

		// The state to return to is saved only on the first hit. A repeat hit during a stun just
		// restarts the timer, so m_ePrevState never becomes HIT_BY_TESLA.
		if (m_PrivateData.m_eMonsterState != EMonsterState.HIT_BY_TESLA)
		{
			m_PrivateData.m_ePrevState = m_PrivateData.m_eMonsterState;
			m_PrivateData.m_eMonsterState = EMonsterState.HIT_BY_TESLA;
			EnableTextureTesla(true);
		}
		m_PrivateData.m_fTeslaTimer = TIME_HIT_BY_TESLA;
		return false;
	}

	//-----------------------------------------------------------------------------
	// EvHitByLaser - flashes the laser texture
	//-----------------------------------------------------------------------------
	public void EvHitByLaser()
	{
		m_PrivateData.m_fLaserTimer = TIME_HIT_BY_LASER;
		if (m_PrivateData.m_eMonsterState != EMonsterState.HIT_BY_TESLA)
		{
			// During a stun the tesla texture stays. Otherwise the laser texture shows until
			// UpdateEffects runs m_fLaserTimer out.
			InitUV(GetSpriteId(ESprite.LASER));
		}
	}

	//-----------------------------------------------------------------------------
	// EvHitByTornado - sucked in at vPos (the boss is too heavy)
	//-----------------------------------------------------------------------------
	public bool EvHitByTornado(Vector3 vPos)
	{
		if (IsBoss || m_PrivateData.m_bIsKilled || m_PrivateData.m_fDestArmor <= 0.0f)
		{
			return false;
		}
		// Moves the monster to the tornado's x and z, then deals exactly the remaining health,
		// which always kills it.
		m_vPosition.x = vPos.x;
		m_vPosition.z = vPos.z;
		HelperClass.instance.CalcPosY(ref m_vPosition);
		ApplyPosition();
		return Hit(m_PrivateData.m_fDestArmor);
	}

	//-----------------------------------------------------------------------------
	// EvStayInSlowCloud - fSlow is the part of the speed taken away (0..1)
	//-----------------------------------------------------------------------------
	public void EvStayInSlowCloud(float fSlowTime, float fSlow)
	{
		if (fSlowTime <= 0.0f || fSlow <= 0.0f || m_PrivateData.m_bIsKilled)
		{
			return;
		}

		bool bWasSlow = IsSlowActive;
		// Each value takes its own maximum. An active slow of 0.3 with 1 s left, hit by a cloud of
		// 0.5 for 0.5 s, becomes 0.5 with 1 s left.
		m_PrivateData.m_fSlow = Mathf.Max(m_PrivateData.m_fSlow, fSlow);
		m_PrivateData.m_fSlowTimer = Mathf.Max(m_PrivateData.m_fSlowTimer, fSlowTime);
		// The texture changes only when slowing starts, not on every refresh.
		if (!bWasSlow)
		{
			EnableTextureSlow(true);
		}
	}

	//-----------------------------------------------------------------------------
	// EvReachEndPath - leaves the stage with the gems it carries
	//-----------------------------------------------------------------------------
	private void EvReachEndPath()
	{
		GameStatus.instance.EvMonsterReachEndPath(this);
		m_COParentWave.EvMonsterReachEndPath(this);

		// Carried gems are eaten rather than dropped, and then the monster leaves the update loop.
		foreach (GemTaken COGem in m_vGemsTaken)
		{
			COGem.m_COGemTaken.EvMonsterEat(this);
		}
		m_vGemsTaken.Clear();

		DestroyAndRemoveFromManager();
	}

	//-----------------------------------------------------------------------------
	// EvKilled - plays "Dead" if the model has it, then EndKilled
	//-----------------------------------------------------------------------------
	protected virtual void EvKilled()
	{
		m_PrivateData.m_bIsKilled = true;
		m_PrivateData.m_fDestArmor = 0.0f;

		// With a Dead clip the monster waits in ANIM_DIE, and UpdateAnimDie finishes the kill when
		// the clip ends; without one, EndKilled runs at once.
		if (m_COAnimation && m_COAnimation[ANIM_DEAD] != null)
		{
			m_PrivateData.m_eMonsterState = EMonsterState.ANIM_DIE;
			m_COAnimation.Play(ANIM_DEAD);
			MonsterManager.instance.EvMonsterStartDying(this);
			return;
		}
		EndKilled();
	}

	private void EndKilled()
	{
		EmitFxDie();
		GameStatus.instance.EvKillMonster(this);
		DropGems();
		m_COParentWave.EvMonsterKilled(this);
		DestroyAndRemoveFromManager();
	}

	protected void EmitFxDie()
	{
		SoundManager.instance.PlaySound(_SfxDie);
		if (_FxDie != FxManager.EFxId.NONE)
		{
			// m_vOffsetForFX shifts the effect away from the ground position.
			FxManager.instance.EmitFx(_FxDie, m_vPosition + m_vOffsetForFX);
		}
	}

	//-----------------------------------------------------------------------------
	// DestroyAndRemoveFromManager - back to the MonsterManager pool (a boss is destroyed)
	//-----------------------------------------------------------------------------
	protected void DestroyAndRemoveFromManager()
	{
		// Clearing m_bCanUpdate stops MyLogicUpdate at once, whatever MonsterManager then does
		// with the object.
		m_bCanUpdate = false;
		MonsterManager.instance.EvKillMonster(this);
	}

	public virtual void EvEndGame()
	{
		m_bCanUpdate = false;
	}

	public void EvPauseEnabled()
	{
		SetAnimSpeed(0.0f);
	}

	public void EvPauseDisabled()
	{
		SetAnimSpeed(1.0f);
	}

	private void SetAnimSpeed(float fSpeed)
	{
		if (!m_COAnimation)
		{
			return;
		}
		// Sets every animation state, Dead included, so pausing freezes the death animation as
		// well.
		foreach (AnimationState coState in m_COAnimation)
		{
			coState.speed = fSpeed;
		}
	}

	//-----------------------------------------------------------------------------
	// Textures - the body texture is picked from a SpriteManager atlas by UVs
	//-----------------------------------------------------------------------------
	private int GetSpriteId(ESprite eSprite)
	{
		// Missing entries give -1. With only NORMAL and GEMS set, LASER (4) gives -1, and InitUV
		// then leaves the texture unchanged.
		return (int)eSprite < _SpriteIds.Length ? _SpriteIds[(int)eSprite] : -1;
	}

	protected virtual void InitUV(int nSpriteID)
	{
		if (nSpriteID < 0 || !m_COMaterial)
		{
			return;
		}
		//	0 = left top, 1 = right top, 3 = left bottom
		Vector2[] tUV = SpriteManager.instance.GetUV(nSpriteID);
		// The offset is the sprite's bottom-left UV, and the scale is its width and height.
		// Corners (0.25,0.75), (0.5,0.75) and bottom-left (0.25,0.5) give offset (0.25,0.5) and
		// scale (0.25,0.25).
		m_COMaterial.mainTextureOffset = tUV[3];
		m_COMaterial.mainTextureScale = new Vector2(tUV[1].x - tUV[0].x, tUV[0].y - tUV[3].y);
	}

	protected virtual void EnableTextureSlow(bool bEnable)
	{
		// The tesla texture has priority, so a slow never replaces it. When the slow ends, the
		// texture falls back to gems or normal.
		if (bEnable)
		{
			if (m_PrivateData.m_eMonsterState != EMonsterState.HIT_BY_TESLA)
			{
				InitUV(GetSpriteId(ESprite.SLOW));
			}
		}
		else if (m_PrivateData.m_eMonsterState != EMonsterState.HIT_BY_TESLA)
		{
			EnableTextureGems(true);
		}
	}

	protected virtual void EnableTextureTesla(bool bEnable)
	{
		// When the stun ends, the next texture by priority comes back: slow if its timer still
		// runs, otherwise gems or normal.
		if (bEnable)
		{
			InitUV(GetSpriteId(ESprite.TESLA));
		}
		else if (IsSlowActive)
		{
			EnableTextureSlow(true);
		}
		else
		{
			EnableTextureGems(true);
		}
	}

	protected virtual void EnableTextureGems(bool bEnable)
	{
		// Passing true still shows NORMAL when nothing is carried, so true means the body texture
		// that fits the current gem load.
		InitUV(GetSpriteId(bEnable && m_vGemsTaken.Count > 0 ? ESprite.GEMS : ESprite.NORMAL));
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		// Shows the hit radius around the logical position.
		Gizmos.DrawWireSphere(m_vPosition, m_fRadius);
	}

	#region Save & Load
	public void Save(string strKey)
	{
		// The gem count and power-up presence live outside PrivateData, so they are copied into it
		// just before it is written.
		m_PrivateData.m_nNumGems = m_vGemsTaken.Count;
		m_PrivateData.m_bHasPowerUp = m_GOPowerUp != null;
		JellyPrefs.SaveObject(strKey, m_PrivateData);
	}

	//-----------------------------------------------------------------------------
	// Load - ParentWave is set by the wave that created the monster
	//-----------------------------------------------------------------------------
	public void Load(string strKey, PrivateData pData)
	{
		m_bLoaded = true;
		// pData itself becomes the live state, so the changes below apply to the running monster.
		m_PrivateData = pData;
		// The spline is found by its saved object name; GameObject.Find returns the first active
		// object with that name.
		m_COSpline = GameObject.Find(pData.m_strSplineName).GetComponent<RNS>();
		// The power-up comes from the parent wave, so m_COParentWave has to be set before Load
		// runs.
		m_GOPowerUp = pData.m_bHasPowerUp ? m_COParentWave.PowerUp : null;

		//	the pool a boss was eating from isn't saved
		if (pData.m_eMonsterState == EMonsterState.TAKING_GEM || pData.m_eMonsterState == EMonsterState.ANIM_DIE)
		{
			// A monster saved while catching a gem or dying resumes as MOVING.
			pData.m_eMonsterState = EMonsterState.MOVING;
		}
		if (pData.m_ePrevState == EMonsterState.TAKING_GEM)
		{
			// A stun must not return to TAKING_GEM, whose timer is zeroed just below.
			pData.m_ePrevState = EMonsterState.MOVING;
		}
		pData.m_fTimer = 0.0f;

		if (pData.m_eMonsterState == EMonsterState.FLYING)
		{
			// A zero-length step recomputes the position from the saved flight timer without
			// moving it on.
			UpdateFlying(0.0f);
		}
		else
		{
			UpdatePosition();
		}

		GemsPool coPool = Level.instance.COMainGemsPool;
		// Carried gems are recreated from the main pool's gem prefab at the monster's position,
		// which is why the position is computed first.
		for (int i = 0; i < pData.m_nNumGems; ++i)
		{
			GameObject goGem = Instantiate(coPool.PoolGem, m_vPosition, coPool.PoolGem.transform.rotation) as GameObject;
			Gem coGem = goGem.GetComponent<Gem>();
			coGem.COGemsPool = coPool;
			coGem.PoolPos = coPool.transform.position;
			m_vGemsTaken.Add(new GemTaken(this, goGem, coPool));
			coGem.SetOnMonster(this);
		}

		// The texture is chosen last, after the gem list is rebuilt, using the same priority as
		// during play.
		if (pData.m_eMonsterState == EMonsterState.HIT_BY_TESLA)
		{
			EnableTextureTesla(true);
		}
		else if (IsSlowActive)
		{
			EnableTextureSlow(true);
		}
		else
		{
			EnableTextureGems(true);
		}
	}
	#endregion Save & Load
	#endregion Methods
}
