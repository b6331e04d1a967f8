/*
 * Drives one gem through its life on the stage: it waits in a pool, flies out to monsters that
 * grab it, rides on them, is dropped or knocked loose by a boss, and flies back when collected.
 * One state field picks which tick routine LogicUpdate runs. The public Ev methods mostly set the
 * state, timer and destination. The tick routines then animate position and scale and switch to
 * the next state when the timer runs out. Ticks come from LogicManager.EventLogicUpdate, not
 * Unity's Update, and Awake must run first because every member uses the cached transform.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("Scripts/Stage/Gem")]
public class Gem : MonoBehaviour 
{
	/// <summary>
	/// HIDE and DESTROYED have no case in LogicUpdate, so a gem in either state is left untouched
	/// each tick.
	/// </summary>
	public enum EGemState
	{
		IN_THE_POOL,
		TAKEN,
		FREE,
		FLY_TO_POOL,
		FLY_TO_POSITION,
		FLY_SCALE_OUT_TO_POSITION,
		FLY_SCALE_IN_TO_POSITION,
		FLY_TO_MONSTER,
		HIDE,
		DESTROYED,
		FLY_TO_BOSS,
		FLY_LIKE_COIN,
	}
	
	/// <summary>
	/// Duration in seconds of the constant-speed flight back to the pool that FlyToPool starts.
	/// </summary>
	public	float	TimeFlyToPool = 1.0f;
	/// <summary>
	/// Used both as the range in which monsters can pick up a free gem and as the radius of the
	/// trigger collider added when the gem lands away from the pool.
	/// </summary>
	public	float 	BSRadius = 0.7f;
	public	int		SpriteId;
	
	private	float				m_fScale = 1.0f;
	/// <summary>
	/// Countdown in seconds for the current flight; each event resets it and the matching tick
	/// routine decrements it.
	/// </summary>
	private float				 				m_fTimer;
	private	GemsPool						 	m_COGemsPool;
	/// <summary>
	/// Scratch list refilled by UpdateFree and cleared after each use so results never carry over
	/// between ticks.
	/// </summary>
	private List<MonsterManager.CMonsterDistPair> 	m_vColliders = new List<MonsterManager.CMonsterDistPair>();

	private	Vector3			m_vSpeed						= new Vector3(0.0f,0.0f,0.0f);
	/// <summary>
	/// Offset from the carrier's DrawPos at which a carried gem sits.
	/// </summary>
	private	Vector3 		m_vMonsterOffsetPos				= new Vector3(0.0f,0.1f,0.3f);
	/// <summary>
	/// Target point of the current flight; UpdateFlyToMonster overwrites it with a direction vector
	/// each tick, so it holds a point only in the other flight states.
	/// </summary>
	private	Vector3			m_vFlyDestPos					= new Vector3();
	private	Vector3			m_vFlyStartPos					= new Vector3();
	private	EGemState		m_eGemState;
	private	Vector3 		m_vPoolPos;
	private	int				m_nPoolIndex;
	private	Monster			m_COParentMonster;
	private	Transform		m_COTransform;
	/// <summary>
	/// Duration of flights to and from monsters, and the divisor for the scale-out and boss-shrink
	/// scales.
	/// </summary>
	private	float			m_fTimeFlyFromPool				= 0.5f;
	/// <summary>
	/// Duration of the scale-in after a boss dies or drops the gem.
	/// </summary>
	private	float			m_fTimeScaleIn					= 0.4f;
	private	MeshRenderer	m_COMeshRenderer;
	private	bool			m_bDrawEnabled = true;
	/// <summary>
	/// Full size captured in Awake; every grow and shrink is a fraction of it.
	/// </summary>
	private	float			m_fBasicScale = 1.0f;
	private	GemLikeCoin		m_COGemLikeCoin = null;

	public EGemState GemState
	{
		get { return m_eGemState; }
		// Only assignment through this property runs the reset below; code that writes m_eGemState
		// directly, such as arrival in UpdateFlyToPool, skips it.
		set 
		{
			m_eGemState = value;
			// Returning to the pool re-enables the component (LogicUpdate returns early while
			// disabled), stops the coin-style motion and restores full size.
			if (m_eGemState == EGemState.IN_THE_POOL)
			{
				enabled = true;
				m_COGemLikeCoin.enabled = false;
				m_COTransform.localScale = new Vector3(m_fBasicScale,m_fBasicScale,m_fBasicScale);
			}
		}
	}
	
	public GemsPool COGemsPool
	{
		get { return m_COGemsPool; }
		set { m_COGemsPool = value; }
	}

	public int PoolIndex
	{
		get { return m_nPoolIndex; }
		set { m_nPoolIndex = value; }
	}
	
	public Vector3 PoolPos
	{
		get { return m_vPoolPos; }
		set 
		{ 
			m_vPoolPos = value;
		}
	}
	
	public float Scale
	{
		get { return m_fScale; }
		set 
		{ 
			m_fScale = value;
			m_COTransform.localScale = new Vector3(m_fScale,m_fScale,m_fScale);
		}
	}

	public bool IsDestroyed
	{
		get { return m_eGemState == EGemState.DESTROYED; }
	}
	
	public float BasicScale
	{
		get {
			return m_fBasicScale;
		}
		set 
		{
			m_fBasicScale = value;
		}
	}
	
	void Awake()
	{
		m_COTransform 	= transform;
		// Reads the current x scale as the uniform size and keeps it as the basic scale.
		Scale			= m_COTransform.localScale.x;
		m_fBasicScale 	= m_fScale;

		// A GemLikeCoin component must be present: it is dereferenced here, and its end event sets
		// the gem free.
		m_COGemLikeCoin = GetComponent<GemLikeCoin>();
		m_COGemLikeCoin.EventFlyLikeGemEnded += new Action(EvFlyLikeGemEnded);
	}
	
	void Start()
	{
		m_COMeshRenderer = GetComponent<MeshRenderer>();
		// Removed in OnDestroy; a new delegate for the same method and target compares equal, so
		// that removal detaches this subscription.
		LogicManager.EventLogicUpdate += new LogicManager.delegateVoid(LogicUpdate);
	}

	void OnDestroy()
	{
		LogicManager.EventLogicUpdate -= new LogicManager.delegateVoid(LogicUpdate);
	}
	
	private void LogicUpdate() 
	{
		// The event fires regardless of the component's enabled flag, so this check is what makes
		// disabling the component stop the gem.
		if (!enabled) 
			return;

		switch (m_eGemState)
		{
			case EGemState.FREE:
				UpdateFree();
				break;			
			case EGemState.TAKEN:
				// A carried gem is re-placed every tick so it follows the moving carrier.
				m_COTransform.position = m_COParentMonster.DrawPos + m_vMonsterOffsetPos;
				break;
			case EGemState.IN_THE_POOL:
				m_COTransform.position = m_vPoolPos;
				break;
			case EGemState.FLY_TO_POOL:
				UpdateFlyToPool();
				break;			
			case EGemState.FLY_TO_POSITION:
				UpdateFlyToPosition();
				break;
			case EGemState.FLY_SCALE_OUT_TO_POSITION:
				UpdateFlyScaleOutToPosition();
				// Shrinks from basic size to zero as the timer falls; with 0.25 s left of 0.5 the
				// gem is at half size.
				Scale = (m_fTimer/m_fTimeFlyFromPool)*m_fBasicScale;
				m_COTransform.localScale = new Vector3(Scale,Scale,Scale);
				break;
			case EGemState.FLY_SCALE_IN_TO_POSITION:
				UpdateFlyScaleInToPosition();
				// Grows from zero to basic size; with 0.1 s left of 0.4 the gem is at 75%.
				Scale = (1 - m_fTimer/m_fTimeScaleIn)*m_fBasicScale;
				m_COTransform.localScale = new Vector3(Scale,Scale,Scale);
				break;
			case EGemState.FLY_TO_MONSTER:
				UpdateFlyToMonster();
				break;
			case EGemState.FLY_TO_BOSS:
				UpdateFlyToMonster();
				// The gem shrinks on its way to a boss, and on arrival UpdateFlyToMonster hides
				// its renderer.
				Scale = (m_fTimer/m_fTimeFlyFromPool)*m_fBasicScale;
				m_COTransform.localScale = new Vector3(Scale,Scale,Scale);
				break;
			case EGemState.FLY_LIKE_COIN:
				UpdateLikeCoin();
				break;
		}
	}
	
	private void OnDrawGizmos()
	{
	}
	//----------------------------------------------------------------------------------------
	private void UpdateFree() 
	{
		// Loose gems can be picked up only during normal play.
		if (Level.instance.StageState == Level.EGameState.MODE_NORMAL)
		{
			MonsterManager.instance.GetMonstersInRange(ref m_vColliders, m_COTransform.position, BSRadius);
			if (m_vColliders.Count>0)
			{
				for (int i = 0; i < m_vColliders.Count; i++)
				{
					Monster monster = m_vColliders[i].m_COObj;
					// The first monster whose TakeGem accepts the gem gets it; monsters later in
					// the list are not asked.
					if (monster.TakeGem(gameObject, m_COGemsPool))
					{
						SoundManager.instance.PlaySound(SoundManager.ESoundID.GEM_TAKE_MONSTER);
						m_vColliders.Clear();
						return;
					}
				}
				m_vColliders.Clear();
			}
		}
	}

	//----------------------------------------------------------------------------------------
	private void UpdateFlyToPool() 
	{
		if (Level.instance.StageState == Level.EGameState.MODE_NORMAL)
		{
			m_fTimer -= LogicManager.deltaTime;
			if (m_fTimer>0)
			{
				// m_vSpeed was set by FlyToPool so these constant steps cover the distance in
				// TimeFlyToPool seconds.
				m_COTransform.position += m_vSpeed * LogicManager.deltaTime;
			}
			else
			{
				// Snapping to m_vPoolPos absorbs frame-step overshoot and any pool position change
				// made through UpdatePosInPool during the flight.
				m_COTransform.position = m_vPoolPos;
				m_eGemState = EGemState.IN_THE_POOL;
				m_COGemsPool.AddGem(gameObject);
			}
		}
	}
	//----------------------------------------------------------------------------------------
	private void UpdateFlyToPosition() 
	{
		// Unlike the monster flights, this one also runs outside normal mode and stops only while
		// paused.
		if (Level.instance.StageState !=  Level.EGameState.PAUSE )
		{
			m_fTimer -= LogicManager.deltaTime;
			if (m_fTimer>0)
			{
				Vector3 vSpeed = m_vFlyDestPos - m_COTransform.position;
				float fLen = vSpeed.magnitude;
				vSpeed.Normalize();
				// Each tick moves a growing fraction of the remaining distance: with 0.4 s left of
				// 0.5 it covers 20%, and the fraction nears 1 as the timer runs out, giving an
				// eased arrival.
				m_COTransform.position += vSpeed * (fLen*(1-m_fTimer/m_fTimeFlyFromPool));
			}
			else
			{
				m_COTransform.position = m_vFlyDestPos;
				m_eGemState = EGemState.FREE;
				// A gem landing inside the pool radius is collected at once; otherwise it gets a
				// trigger collider of BSRadius so it can be picked up where it lies.
				if ((m_COTransform.position - m_COGemsPool.transform.position).magnitude <=m_COGemsPool.PoolRadius)
				{
					EvMouseLBClick();
				}
				else
				{
					SphereCollider sphereCollider = gameObject.AddComponent<SphereCollider>();
					sphereCollider.isTrigger = true;
					sphereCollider.radius = BSRadius;
				}
			}
		}
	}

	//----------------------------------------------------------------------------------------
	private void UpdateFlyScaleInToPosition() 
	{
		if (Level.instance.StageState !=  Level.EGameState.PAUSE)
		{
			m_fTimer -= LogicManager.deltaTime;
			if (m_fTimer>0)
			{
				Vector3 vNorm = m_vFlyDestPos - m_vFlyStartPos;
				// Straight interpolation from the fixed start point, unlike the eased flights that
				// step from the current position.
				m_COTransform.position = m_vFlyStartPos + vNorm*(1-m_fTimer/m_fTimeScaleIn);
			}
			else
			{
				m_COTransform.position = m_vFlyDestPos;
				m_eGemState = EGemState.FREE;
				if ((m_COTransform.position - m_COGemsPool.transform.position).magnitude <=m_COGemsPool.PoolRadius)
				{
					EvMouseLBClick();
				}
				else
				{
					SphereCollider sphereCollider = gameObject.AddComponent<SphereCollider>();
					sphereCollider.isTrigger = true;
					sphereCollider.radius = BSRadius;
				}
			}
		}
	}

	//----------------------------------------------------------------------------------------
	private void UpdateFlyScaleOutToPosition() 
	{
		if (Level.instance.StageState == Level.EGameState.MODE_NORMAL)
		{
			m_fTimer -= LogicManager.deltaTime;
			if (m_fTimer>0)
			{
				Vector3 vSpeed = m_vFlyDestPos - m_COTransform.position;
				float fLen = vSpeed.magnitude;
				vSpeed.Normalize();
				m_COTransform.position += vSpeed * (fLen*(1-m_fTimer/m_fTimeFlyFromPool));
			}
			else
			{
				m_COTransform.position = m_vFlyDestPos;
				// An eaten gem ends hidden at the eater's position and has no tick behaviour after
				// this.
				m_eGemState = EGemState.HIDE;
			}
		}
	}
	//----------------------------------------------------------------------------------------
	private void UpdateFlyToMonster() 
	{
		if (Level.instance.StageState == Level.EGameState.MODE_NORMAL)
		{
			m_fTimer -= LogicManager.deltaTime;
			if (m_fTimer>0)
			{
				// Recomputed from the monster's current DrawPos every tick so the gem chases a
				// moving target; the field briefly holds a direction, not a point.
				m_vFlyDestPos = m_COParentMonster.DrawPos + m_vMonsterOffsetPos - m_COTransform.position;
				float fLen = m_vFlyDestPos.magnitude;
				m_vFlyDestPos.Normalize();
				m_COTransform.position +=  m_vFlyDestPos * (fLen*(1-m_fTimer/m_fTimeFlyFromPool));
			}
			else
			{
				m_COTransform.position = m_COParentMonster.DrawPos + m_vMonsterOffsetPos;
				m_eGemState = EGemState.TAKEN;
				// Gems carried by a boss are not drawn; EvMonsterDrop turns the renderer back on.
				if (m_COParentMonster.IsBoss)
				{
					m_bDrawEnabled = false;
					m_COMeshRenderer.enabled = m_bDrawEnabled;
				}
			}
		}
	}
	//----------------------------------------------------------------------------------------
	private void UpdateLikeCoin()
	{
		if (Level.instance.StageState != Level.EGameState.PAUSE)
		{
			// Once the timer reaches zero it is clamped there and this branch stops, so
			// EvFlyLikeGemEndScaleIn runs once.
			if (m_fTimer>0)
			{
				m_fTimer -= LogicManager.deltaTime;
				if (m_fTimer<=0)
				{
					m_fTimer = 0;
					EvFlyLikeGemEndScaleIn();
				}
				
				// Grows from zero to basic size; this routine changes only scale, not position.
				Scale = (1-m_fTimer/m_fTimeScaleIn)*m_fBasicScale;
				m_COTransform.localScale = new Vector3(Scale,Scale,Scale);
			}
		}
	}
	//----------------------------------------------------------------------------------------
	public void UpdatePosInPool(Vector3 vPos)
	{
		// Same effect as setting PoolPos; a gem in the pool moves to the new point on its next
		// tick.
		m_vPoolPos = vPos;
	}

	//----------------------------------------------------------------------------------------
	private void SetPosition(Vector3 pos)
	{
	}

	//----------------------------------------------------------------------------------------
	public void SetOnMonster(Monster monster)
	{
		// Attaches instantly with no flight, first removing any collider the gem had while loose.
		if (gameObject.collider != null) 
			Destroy(gameObject.collider);

		m_COParentMonster = monster;
		m_eGemState = EGemState.TAKEN;
		m_COTransform.position = m_COParentMonster.DrawPos + m_vMonsterOffsetPos;
	}

	//----------------------------------------------------------------------------------------
	public void EvMonsterCatch(Monster monster)
	{
		if (gameObject.collider != null) 
			Destroy(gameObject.collider);
		
		m_COParentMonster = monster;
		// Bosses get their own state so the gem also shrinks in flight.
		if (!monster.IsBoss)
		{
			m_eGemState = EGemState.FLY_TO_MONSTER;
		}
		else
		{
			m_eGemState = EGemState.FLY_TO_BOSS;
		}
		m_fTimer = m_fTimeFlyFromPool;
	}

	//----------------------------------------------------------------------------------------
	public void EvMonsterEat(Monster monster)
	{
		if (gameObject.collider != null) 
			Destroy(gameObject.collider);
		
		m_COParentMonster = monster;
		// The gem flies to the eater's Position while shrinking, then hides.
		m_eGemState = EGemState.FLY_SCALE_OUT_TO_POSITION;
		m_fTimer = m_fTimeFlyFromPool;
		m_vFlyDestPos = monster.Position;
	}

	//----------------------------------------------------------------------------------------
	public void EvMonsterDrop()
	{
		Scale = m_fBasicScale;
		// A drop during the flight to the carrier sends the gem to the carrier's Position instead,
		// keeping the remaining timer and the parent reference.
		if ((m_eGemState==EGemState.FLY_TO_MONSTER)||(m_eGemState==EGemState.FLY_TO_BOSS))
		{
			m_vFlyDestPos = m_COParentMonster.Position;
			m_eGemState = EGemState.FLY_TO_POSITION;
		}
		else
		{
			m_COTransform.position = m_COParentMonster.Position;
			if (m_COParentMonster.IsBoss)
			{
				m_bDrawEnabled = true;
				m_COMeshRenderer.enabled = m_bDrawEnabled;
			}
			m_COParentMonster = null;
			m_eGemState = EGemState.FREE;

			Vector3 gempos = m_COTransform.position;
			Vector3 poolpos = m_COGemsPool.transform.position;
			// Heights are zeroed so only horizontal distance to the pool counts.
			gempos.y = 0;
			poolpos.y = 0;

			// The gem is collected straight away when it lands near the pool, off screen, or
			// whenever a JellyBot2 instance exists; otherwise it stays on the ground as a pickup.
			if ( ((gempos - poolpos).magnitude <= m_COGemsPool.PoolRadius) ||
				 !IsVisibleOnStage() || 
				 (JellyBot2.instance != null)
			   )
			{
				EvMouseLBClick();
			}
			else
			{
				// Checked first so repeated drops do not stack colliders.
				SphereCollider sphereCollider = gameObject.GetComponent<SphereCollider>();
				if (sphereCollider==null)
				{
					sphereCollider = gameObject.AddComponent<SphereCollider>();
					sphereCollider.isTrigger = true;
					sphereCollider.radius = BSRadius;
				}
				
				SoundManager.instance.PlaySound(SoundManager.ESoundID.GEM_DROPED);
			}
		}

		HelperClass.instance.CalcPosY(m_COTransform);
	}

	/// <summary>
	/// Hands motion to GemLikeCoin for the given boss, restarts the scale-in timer and shows the
	/// gem again, since a boss carrier had hidden it.
	/// </summary>
	public void EvBossDrop(Vector3 vDestPos, MonsterBoss coBoss)
	{
		m_vFlyDestPos = vDestPos;
		m_vFlyStartPos = m_COTransform.position;
		m_eGemState = EGemState.FLY_LIKE_COIN;
		m_COGemLikeCoin.Activate(coBoss);
		m_fTimer = m_fTimeScaleIn;
		m_COMeshRenderer.enabled = true;
		m_COParentMonster = null;
	}
	
	/// <summary>
	/// Needs a parent monster, which it reads and then clears.
	/// </summary>
	public void EvBossKilled()
	{
		m_COTransform.position = m_COParentMonster.Position;
		m_vFlyStartPos = m_COTransform.position;
		m_eGemState = EGemState.FLY_SCALE_IN_TO_POSITION;
		m_fTimer = m_fTimeScaleIn;

		Vector3 v0 = new Vector3(1,0,0);
		// v0 has unit length and is rotated only about the y axis, so the gem pops out to a random
		// point one unit away horizontally.
		m_vFlyDestPos = m_COParentMonster.Position + Quaternion.Euler(0, UnityEngine.Random.Range(0.0f, 360.0f),0) * v0;
		m_COParentMonster = null;
	}

	//----------------------------------------------------------------------------------------
	public void EvDestroyed()
	{
		m_eGemState = EGemState.DESTROYED;
	}
	//----------------------------------------------------------------------------------------
	public void EvMouseLBClick()
	{
		// Only a loose gem, or one in coin flight whose coin motion is still active, reacts.
		if ((m_eGemState==EGemState.FREE)||((m_eGemState==EGemState.FLY_LIKE_COIN)&&(m_COGemLikeCoin.IsActive)))
		{
			m_COGemLikeCoin.enabled = false;
			if (gameObject.collider != null) 
				Destroy(gameObject.collider);

			Monster monster = MonsterManager.instance.GetClosestMonsterWithoutGem(m_COTransform.position);
			if (monster!=null)
			{
				float flenMonster = (monster.Position-m_COTransform.position).magnitude;
				// The pool wins ties and whenever its edge is no farther than the nearest gem-less
				// monster: a monster 3 units away loses to a pool centre 4 units away with
				// BSRadius 1.5, since 2.5 ≤ 3.
				float flenPool = (m_vPoolPos-m_COTransform.position).magnitude-m_COGemsPool.BSRadius;
				if (flenPool <= flenMonster)
				{
					JDAchievements.instance.EvGemsRetrieved();
					FlyToPool();
				}
				else
				{
					SoundManager.instance.PlaySound(SoundManager.ESoundID.GEM_TAKE_MONSTER);
					monster.TakeGem(gameObject, m_COGemsPool);				
				}
			}
			else
			{
				JDAchievements.instance.EvGemsRetrieved();
				FlyToPool();
			}
		}
	}

	private void FlyToPool()
	{
		m_eGemState = EGemState.FLY_TO_POOL;
		m_fTimer = TimeFlyToPool;
		m_vSpeed = m_vPoolPos - m_COTransform.position;
		float flen = m_vSpeed.magnitude;
		m_vSpeed.Normalize();
		// Velocity is the full displacement divided by the flight time, so 5 units over 1 s gives
		// 5 units per second.
		m_vSpeed *= flen/TimeFlyToPool;
		SoundManager.instance.PlaySound(SoundManager.ESoundID.STAGE_GEM_TAKE);
	}

	private void EvFlyLikeGemEndScaleIn()
	{
		Vector3 gempos = m_COTransform.position;
		Vector3 poolpos = m_COGemsPool.transform.position;
		gempos.y = 0;
		poolpos.y = 0;
		
		// Same collect-or-stay rule as EvMonsterDrop; the state becomes FREE first so
		// EvMouseLBClick accepts the gem whatever the coin motion's state.
		if ( ((gempos - poolpos).magnitude <= m_COGemsPool.PoolRadius)   ||
			!IsVisibleOnStage() ||
			(JellyBot2.instance != null)
		   ) 
		{
			m_eGemState = EGemState.FREE;
			EvMouseLBClick();
		} 
		else 
		{
			SphereCollider sphereCollider = gameObject.GetComponent<SphereCollider>();
			if (sphereCollider==null)
			{
				sphereCollider = gameObject.AddComponent<SphereCollider>();
				sphereCollider.isTrigger = true;
				sphereCollider.radius = BSRadius;
			}
		}
		
	}

	private void EvFlyLikeGemEnded()
	{
		// Called through the GemLikeCoin end event subscribed in Awake.
		m_eGemState = EGemState.FREE;
	}
	private bool IsVisibleOnStage()
	{
		// Bounds are inclusive; x must lie between the left and right edges and z between the
		// bottom and top, with LeftTop holding the larger z.
		if ((m_COTransform.position.x < Level.instance.LeftTopScreenBound.x)||
		    (m_COTransform.position.x > Level.instance.RightBottomScreenBound.x)||
		    (m_COTransform.position.z > Level.instance.LeftTopScreenBound.z)||
		    (m_COTransform.position.z < Level.instance.RightBottomScreenBound.z))
		{
			return false;	
		}
		return true;
	}
}
