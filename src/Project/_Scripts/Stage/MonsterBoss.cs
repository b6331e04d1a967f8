/*
 * A boss monster that eats gems one at a time from a pool on a TimeBtwEating timer. It records
 * each gem it takes so DropGems can return them all to their pools when it dies. It swaps its body
 * texture between normal, gems and slow, and shows the _HitByLaser object while hit by tesla. It
 * throttles its hit sounds and keeps a health bar in step with its armour. Static events announce
 * its creation, the start of dying and its kill. With a dying-animation prefab, EvKilled starts
 * the animation and UpdateAnimDie does the cleanup once it stops; without one, base.EvKilled
 * handles the death.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Stage/Monster Boss")]
public class MonsterBoss : Monster
{
	#region Members
	public SoundManager.ESoundID SfxLaugh = SoundManager.ESoundID.ENEMY_BOSS_LAUGH;

	// Audio
	public SoundManager.ESoundID _SfxHit1;

	public GameObject _AnimDieing = null;		//	prefab.
	public Animation _BossAnimation = null;
	public float TimeBtwEating = 1.0f;
	public float _PowerLightDamage = 0.1f;		//	Power Light - damage per second w procentach - 0.1f = na sek 10%.
	public float _TimeToPlaySfx = 2.0f;
	public float _AnimAngleRot = 60.0f;
	public float _AnimAngleRotSpeed = 20.0f;
	
	public Texture2D _TextureBossNormal = null;
	public Texture2D _TextureBossSlow 	= null;
	public Texture2D _TextureBossLaser 	= null;
	public Texture2D _TextureBossGems 	= null;
	
	public GameObject _HitByLaser 		= null;
	public SkinnedMeshRenderer _SkinnedMeshEye;

	/// <summary>
	/// Cooldown for hit sounds. sfxHit resets it and MyLogicUpdate counts it down.
	/// </summary>
	private float m_fTimer;
	private GameObject m_GOAnimDying;
	private Material m_COMaterial;
	private MyProgressBar m_COHealthBar;
	private Vector3 m_vHealthBarPos;
	/// <summary>
	/// The pool currently being eaten from. TakeGem sets it when eating begins from MOVING, and it
	/// is cleared once that pool runs out.
	/// </summary>
	private GemsPool m_COCurrGemsPool;
	
	#endregion Members
	
	#region Events
    public delegate void delegateMonsterBoss(MonsterBoss coBoss);
    /// <summary>
    /// These events are static, so a subscriber hears about every boss instance and gets the boss
    /// as the argument.
    /// </summary>
    public static event delegateMonsterBoss EventBossCreated = null;
    public static event delegateMonsterBoss EventBossKilled = null;
    public static event delegateMonsterBoss EventBossStartedDying = null;
	#endregion Events
	
	#region Properties
    public override float Radius
	{
		get { return m_fRadius; }
		set { m_fRadius = value; }
	}
	
	/// <summary>
	/// Plays at most one hit sound per _TimeToPlaySfx seconds. With the default of 2.0, hits inside
	/// that window return SILENCE. Random.Range(0, 10) yields 0 to 9, so values 5 to 9 pick
	/// _SfxHit1, which is a 50% chance.
	/// </summary>
	public override SoundManager.ESoundID sfxHit
	{
		get
		{
			if ( m_fTimer <= 0 )
			{
				m_fTimer = _TimeToPlaySfx;
				
				if ( UnityEngine.Random.Range(0, 10)  >= 5 )
				{
					return _SfxHit1;			
				}
				else
				{
					return SfxHit;
				}
			}
			else
			{
				return SoundManager.ESoundID.SILENCE;
			}
		}
	}
	#endregion Properties
	
	#region Methods
	
	//-----------------------------------------------------------------------------
	// Awake
	//-----------------------------------------------------------------------------
	public override void Awake() 
	{
		// Sets the boss's tesla hit duration before base.Awake runs, so the value is already in
		// place during base initialisation.
		TIME_HIT_BY_TESLA = 0.3f;
		
		base.Awake();
		
		m_COHealthBar = GetComponentInChildren< MyProgressBar >();
		if ( m_COHealthBar )
		{
			m_vHealthBarPos = m_COHealthBar.transform.position;
		}
	
		SoundManager.instance.PlaySound(SfxLaugh);
		
		m_vOffsetForFX.x = -0.25f;
		m_vOffsetForFX.z = -0.25f;
		
		// Renderer.material gives this renderer its own material instance, so texture swaps affect
		// only this boss.
		m_COMaterial = _SkinnedMeshBody.material;
	
		// Kept hidden until EnableTextureTesla(true) shows it.
		_HitByLaser.SetActiveRecursively(false);		
	}
	
	//-----------------------------------------------------------------------------
	// Start
	//-----------------------------------------------------------------------------
	public override void Start()
	{
		base.Start();
		
        if ( EventBossCreated != null )
        {
            EventBossCreated(this);
        }
	}

	//-----------------------------------------------------------------------------
	// MyLogicUpdate
	//-----------------------------------------------------------------------------
	public override void MyLogicUpdate()
	{
		// While updates are blocked, the sound cooldown is frozen as well.
		if( !m_bCanUpdate )
		{
			return;
		}
		
		if ( m_fTimer > 0.0f )
		{
			m_fTimer -= LogicManager.deltaTime;
		}
		
		base.MyLogicUpdate();
		
		// update health bar.
		if ( m_COHealthBar )
		{
			// Fraction of armour left. For example, 50 destination armour out of 200 gives 0.25.
			m_COHealthBar.Value = m_PrivateData.m_fDestArmor / Armor;
		}
	}
	
	//-----------------------------------------------------------------------------
	// TakeGem - ssakuje brylki ze zrodla.
	//-----------------------------------------------------------------------------
	public override bool TakeGem(GameObject gem, GemsPool pool)
	{
		// A gem is taken only by a live, visible boss.
		if ( !m_PrivateData.m_bIsKilled &&
			  m_PrivateData.m_bVisible )
		{
			// Takes a gem while moving, or while already eating once the previous bite's timer has
			// been zeroed. UpdateTakingGems zeroes it just before calling back in.
			if ( m_PrivateData.m_eMonsterState == EMonsterState.MOVING ||
				 ( m_PrivateData.m_eMonsterState == EMonsterState.TAKING_GEM && m_PrivateData.m_fTimer == 0.0f) )
			{
				GemTaken COGemTaken = new GemTaken(this, gem, pool);
				m_vGemsTaken.Add(COGemTaken);
				
				// Only the first gem in the list switches the texture; later gems leave it as is.
				if ( m_vGemsTaken.Count == 1 )
				{
					//	Pierwszy wysany gem - ustaw teksture z brylkami.
					EnableTextureGems(true);
				}
				
				m_PrivateData.m_fTimer = TimeBtwEating;
				// The pool is stored only when the recorded previous state was MOVING, so a
				// follow-up bite keeps the state and pool already set.
				if ( COGemTaken.m_ePrevGameState == EMonsterState.MOVING )
				{
					m_PrivateData.m_eMonsterState = EMonsterState.TAKING_GEM;
					
					m_COCurrGemsPool = pool;
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	//-----------------------------------------------------------------------------
	// UpdateTakingGems
	//-----------------------------------------------------------------------------
	public override void UpdateTakingGems()
	{
		m_PrivateData.m_fTimer -= LogicManager.deltaTime;
		
		if ( m_PrivateData.m_fTimer <= 0.0f )
		{
			m_PrivateData.m_fTimer = 0.0f;
			
			// An empty pool ends the eating: the boss goes back to MOVING, laughs and lets go of
			// the pool.
			if ( m_COCurrGemsPool.NumGemsInThePool <= 0 )
			{
				m_PrivateData.m_eMonsterState = EMonsterState.MOVING;
				SoundManager.instance.PlaySound(SfxLaugh);
				
				m_COCurrGemsPool = null;
			}
			else
			{
				// Takes the next gem. This passes TakeGem's check because the state is TAKING_GEM
				// and the timer was just set to 0.
				TakeGem( m_COCurrGemsPool.TakeGem()
				         , m_COCurrGemsPool );
			}
		}
		
		// Checked on every eating update so a boss killed while eating still goes through
		// EvKilled.
		if ( m_PrivateData.m_fDestArmor == 0.0f )
		{
			EvKilled();
		}
	}
	
//-----------------------------------------------------------------------------
// RestoreHealth
//-----------------------------------------------------------------------------
	public override void RestoreHealth()
	{

	}

//-----------------------------------------------------------------------------
// Draw
//-----------------------------------------------------------------------------
	public override void Draw()
	{

	}


//-----------------------------------------------------------------------------
// DropGems
//-----------------------------------------------------------------------------
	protected override void DropGems()
	{
		// Each gem is handed back to the pool it came from and told the boss dropped it. The list
		// is then cleared, so a second call does nothing.
		if ( m_vGemsTaken.Count == 0 )
		{
			return;
		}
		
		foreach (GemTaken COGems in m_vGemsTaken)
		{
			COGems.m_COPool.onMonsterDropGem( COGems.m_GOGemTaken, COGems.m_COGemTaken );

			COGems.m_COGemTaken.EvBossDrop(Vector3.zero, this);
		}
		
		m_vGemsTaken.Clear();
	}

	public override void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(Position, m_fRadius);
	}	
	
	public override void EvEndGame()
	{
		base.EvEndGame();
	}
	
	//-----------------------------------------------------------------------------
	// EvKilled
	//-----------------------------------------------------------------------------
	protected override void EvKilled()
	{
		// With a dying prefab, the animation is parented to the boss at local zero and the state
		// becomes ANIM_DIE. The boss model and health bar are hidden, and the real cleanup waits
		// for UpdateAnimDie.
		if ( _AnimDieing )
		{
			m_GOAnimDying = GameObject.Instantiate(_AnimDieing, Vector3.zero, Quaternion.identity) as GameObject;
			m_GOAnimDying.transform.parent = m_COTransform;
			m_GOAnimDying.transform.localPosition = Vector3.zero;

			m_PrivateData.m_eMonsterState = EMonsterState.ANIM_DIE;
			
			MonsterManager.instance.EvMonsterStartDying(this);
			
			_GOMonster.SetActiveRecursively(false);
			
			if ( m_COHealthBar )
			{
				m_COHealthBar.gameObject.SetActiveRecursively(false);
			}
	
	        if ( EventBossStartedDying != null )
	        {
	            EventBossStartedDying(this);
	        }
		}
		else
		{
			// Without a dying prefab, the base class handles the death, and EventBossKilled is
			// raised right after it.
			base.EvKilled();
	
	        if ( EventBossKilled != null )
	        {
	            EventBossKilled(this);
	        }
		}
	}
	
	protected override void UpdateAnimDie()
	{
		// Runs the cleanup only once the dying animation has stopped. The order is: notify the
		// manager, emit effects, record the kill, drop gems, notify the wave, destroy, then raise
		// EventBossKilled.
		if ( !m_GOAnimDying.animation.isPlaying )
		{
			MonsterManager.instance.EvMonsterEndDying(this);

			EmitFxDie();
			GameStatus.instance.EvKillMonster(this);
			DropGems();
			
			m_COParentWave.EvMonsterKilled(this);

			DestroyAndRemoveFromManager();
			
	        if ( EventBossKilled != null )
	        {
	            EventBossKilled(this);
	        }
		}
	}
	
	protected override void InitUV(int nSpriteID)
	{
		
	}
	
//--------------------------------------------------------------------------------------------------
//	SetAnimWalkNormalizedTime
//--------------------------------------------------------------------------------------------------
	public override void SetAnimWalkNormalizedTime(float fNormalizedTime)
	{
		// Sets the walk clip's time one logic tick ahead. For example, 0.5 + 0.2 normalizedSpeed ×
		// 0.1 delta gives 0.52.
		_BossAnimation[ _BossAnimation.clip.name].normalizedTime = fNormalizedTime + _BossAnimation[ _BossAnimation.clip.name].normalizedSpeed * LogicManager.deltaTime;
	}

	//-----------------------------------------------------------------------------
	// EnableTextureSlow - slow
	//-----------------------------------------------------------------------------
	protected override void EnableTextureSlow(bool bEnable)
	{
		if ( bEnable )
		{
			// During a tesla hit the body is hidden behind _HitByLaser, so the slow texture is not
			// applied.
			if ( m_PrivateData.m_eMonsterState != EMonsterState.HIT_BY_TESLA )
			{
				m_COMaterial.SetTexture("_MainTex", _TextureBossSlow);
			}
		}
		else
		{
			// Turning slow off restores the gems texture if gems are held, otherwise the normal
			// one.
			EnableTextureGems(true);
		}
	}
	
	//-----------------------------------------------------------------------------
	// EnableTextureTesla
	//-----------------------------------------------------------------------------
	protected override void EnableTextureTesla(bool bEnable)
	{
		// A tesla hit replaces the body and eye with the _HitByLaser object. Ending it restores
		// them along with the slow or base texture.
		if ( bEnable )
		{
			_HitByLaser.SetActiveRecursively(true);
			_SkinnedMeshBody.enabled = false;
			_SkinnedMeshEye.enabled = false;
		}
		else
		{
			_HitByLaser.SetActiveRecursively(false);
			_SkinnedMeshBody.enabled = true;
			_SkinnedMeshEye.enabled = true;
			
			if ( IsSlowActive )
			{
				EnableTextureSlow(true);
			}
			else
			{
				EnableTextureGems(true);
			}
		}
	}
	
	//-----------------------------------------------------------------------------
	// EnableTextureGems
	//-----------------------------------------------------------------------------
	protected override void EnableTextureGems(bool bEnable)
	{
		// Calling this with true picks the texture from the current gem count, which is how the
		// other methods restore the base look.
		if ( bEnable && m_vGemsTaken.Count > 0 )
		{
			m_COMaterial.SetTexture("_MainTex", _TextureBossGems);
		}
		else
		{
			m_COMaterial.SetTexture("_MainTex", _TextureBossNormal);
		}				
	}
	#endregion Methods
}
