/*
 * Base component for tower projectiles. Awake hooks LogicUpdate and LogicLateUpdate onto
 * LogicManager's events, and OnDestroy unhooks them. On each logic tick the current EBulletState
 * picks which virtual step runs: the moving or exploding step in the update, and the matching hit
 * check in the late update. Subclasses therefore override only those steps, plus InitBullet,
 * GetPower and HitMonster.
 */
using UnityEngine;


public class TowerBulletBase : MonoBehaviour
{
	protected enum EBulletState
	{
		STATE_MOVING,
		STATE_EXPLODING,
		STATE_NOT_ACTIVE,
	}
	protected bool					m_bEnterHit	= false;
	protected float					m_fBulletPower = 0.0f;
	protected Vector3				m_vDir;
	protected Vector3				m_vDestPos;
	protected Vector3				m_vStartPos;
	protected Transform				m_COTransform;
	protected Tower					m_COParentTower;
	/// <summary>
	/// No initialiser, so a new bullet starts in STATE_MOVING, the enum's first value.
	/// </summary>
	protected EBulletState			m_eBulletState;
	
	protected MeshRenderer[]			m_aMeshRenderes;
	
	protected float					m_fWaitTime = 0.0f;
	
	protected bool					m_bVisible = true;

	public Tower COParentTower
	{
		get{ return m_COParentTower; }
	}

	public bool Visible
	{
		get{ return m_bVisible; }
		set
		{ 
			m_bVisible = value;
			// Only the first child is switched, recursively; other children and this object itself
			// stay active.
			if( transform.childCount > 0 )
			{
				transform.GetChild( 0 ).gameObject.SetActiveRecursively( m_bVisible );		
			}
		}
	}
	
	public virtual void Awake()
	{
		//przypisywanie metod do delegatow
		LogicManager.EventLogicUpdate += this.LogicUpdate;
		LogicManager.EventLogicLateUpdate += this.LogicLateUpdate;		
	}
	
	protected virtual void OnDestroy()
	{
		LogicManager.EventLogicUpdate -= this.LogicUpdate;
		LogicManager.EventLogicLateUpdate -= this.LogicLateUpdate;
	}
	
	public virtual void LogicUpdate()
	{
		// Movement keeps running at END_GAME, while the late-update hit checks below run only in
		// MODE_NORMAL.
		if( Level.instance.StageState == Level.EGameState.MODE_NORMAL ||
			Level.instance.StageState == Level.EGameState.END_GAME )
		{
			switch( m_eBulletState )
			{
			case EBulletState.STATE_NOT_ACTIVE:
				break;
			case EBulletState.STATE_EXPLODING:
				UpdateExploding();
				break;	
			case EBulletState.STATE_MOVING:
				UpdateMoving();
				break;
			}
		}
	}

	public virtual void LogicLateUpdate()
	{
		if( Level.instance.StageState == Level.EGameState.MODE_NORMAL )
		{
			switch( m_eBulletState )
			{
			case EBulletState.STATE_NOT_ACTIVE:
				break;
			case EBulletState.STATE_EXPLODING:
				CheckHitExploding();
				break;
			case EBulletState.STATE_MOVING:
				CheckHitMoving();
				break;
			}
		}
	}

	public virtual void UpdateExploding(){}
	
	public virtual void UpdateMoving(){}
	
	public virtual void CheckHitMoving(){}
	public virtual void CheckHitExploding(){}
	
	public virtual float GetPower( Monster monster )
	{
		return m_fBulletPower;
	}
	
	/// <summary>
	/// Applies the full stored power, ignoring bHitFirstTime, and tells the parent tower when
	/// EvHitByBullet reports a kill.
	/// </summary>
	public virtual void HitMonster( Monster monster, bool bHitFirstTime )
	{
		if( monster.EvHitByBullet( m_fBulletPower ) )
		{
			m_COParentTower.EvKillMonster( monster );
		}
	}
	
	public virtual float InitBullet( TowerWeapon weapon, Monster monster, Tower tower )
	{
		return 0.0f;
	}
	
	public virtual float InitBullet( TowerWeapon weapon, Vector3 target, Tower tower )
	{
		return 0.0f;
	}

	/// <summary>
	/// STATE_NOT_ACTIVE is set first so that any logic calls arriving before Unity actually removes
	/// the object at the end of the frame do nothing.
	/// </summary>
	public virtual void EvDestroy()
	{
		//stan w ktorym przebywa pocisk...nie jest aktywny
		m_eBulletState = EBulletState.STATE_NOT_ACTIVE;
		//samounicestwienie pocisku
		Destroy( this.gameObject );
	}
}
