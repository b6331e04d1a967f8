/*
 * Twin-projectile attack that never moves a transform: it tracks a red point and a blue point and
 * draws them each tick by emitting RED_FIRE and RB_FIRE effects there. A bullet starts in
 * GOING_UP, the first EShootState value, and rises for m_fFlyUpTime. It then pauses in STAY_ON_TOP
 * for m_fTimeStayOnTop, or goes straight to GOING_TO_MONSTER if that time is zero. At the end of
 * the pause it traces both points to the target in one burst of particles, hits the target and
 * destroys itself. GOING_TO_MONSTER destroys the bullet once the target is gone. InitBullet must
 * run first to set the tower, start point, target and power.
 */
using UnityEngine;

using System.Collections.Generic;

[AddComponentMenu("Scripts/Tower/TowerBulletDual" )]
public class TowerBulletDual : TowerBulletBase
{
	private enum EShootState
	{
		GOING_UP,
		GOING_TO_MONSTER,
		STAY_ON_TOP,
	}
	private Monster							m_COTargetMonster	= null;
	private List<MonsterManager.CMonsterDistPair>	m_vColliders		= new List<MonsterManager.CMonsterDistPair>();
	private EShootState						m_eShootState;
	
	private Vector3							m_vRedPos			= new Vector3();
	private Vector3							m_vBluePos			= new Vector3();
	private float							m_fTimer			= 0.0f;
	
	private float							m_fDistUp				= 0.6f;  
	private float							m_fAmplitude			= 0.2f;
	private float							m_fTotalAngles			= 17.27876f;
	private float							m_fFlyUpTime			= 0.4f;
	private float							m_fFlyToMonsterTime		= 0.25f;
	private float							m_fTimeStayOnTop		= 0.3f;
	private int								m_nNumFromTo			= 20;//liczba czastek pomiedzy obiektem czerownym a niebieskim
	
	public override void Awake ()
	{
		base.Awake ();
	}
	
	/// <summary>
	/// Replaces the base state switch, so m_eBulletState is never consulted here, and runs only in
	/// MODE_NORMAL, not at END_GAME. The base LogicLateUpdate still runs on the default moving
	/// state and calls the empty CheckHitMoving.
	/// </summary>
	public override void LogicUpdate ()
	{
		if(Level.instance.StageState == Level.EGameState.MODE_NORMAL )
		{
			switch( m_eShootState )
			{
			case EShootState.GOING_UP:
				UpdateFlyUp();
				break;
			case EShootState.STAY_ON_TOP:
				UpdateStayOnTop1();
				break;
			case EShootState.GOING_TO_MONSTER:
				UpdateFlyToMonster();
				break;
			}
		}
	}

	/// <summary>
	/// Only the tower, the start point (tower position plus the weapon's ShootOffset), the target
	/// and the power are set. Destination and direction are left untouched, and 0 is returned as
	/// the distance.
	/// </summary>
	public override float InitBullet (TowerWeapon weapon, Monster monster, Tower tower)
	{
		m_COParentTower = tower;
		
		m_vStartPos = tower.transform.position + weapon.ShootOffset;
		
		m_COTargetMonster = monster;
		m_fBulletPower = weapon.WeaponMaxPower;	
		
		return 0.0f;
	}
	
	private void UpdateFlyUp()
	{
		m_fTimer += LogicManager.deltaTime;
		// Progress runs from 0 to 1 over the rise. On the last tick it is clamped to 1, and the
		// timer is reset so the next phase starts counting from zero.
		float fDelta = m_fTimer/m_fFlyUpTime;
		if(m_fTimer >= m_fFlyUpTime)
		{
			fDelta = 1.0f;
			m_fTimer = 0.0f;
			//czy jest jakis czas pomiedzy wylotem pociskow do gory a lotem do celu
			if(m_fTimeStayOnTop > 0.0f)
			{
				m_eShootState = EShootState.STAY_ON_TOP;
			}
			else
			{
				m_eShootState = EShootState.GOING_TO_MONSTER;
			}
		}
		
		float currentAmp = m_fAmplitude;
			
		// Both points move forward along world Z by up to m_fDistUp and sit m_fAmplitude either
		// side on X, at a fixed height of 3. Example: halfway through the rise fDelta is 0.5, so
		// they are 0.3 ahead of the start, blue 0.2 to the left and red 0.2 to the right.
		m_vBluePos = m_vStartPos + Vector3.forward * (fDelta * m_fDistUp);
		m_vRedPos = m_vBluePos;
			
		m_vBluePos += Vector3.right * -currentAmp;
		m_vRedPos += Vector3.right * currentAmp;
		m_vRedPos.y = 3.0f;
		m_vBluePos.y = 3.0f;
			
		FxManager.instance.EmitFx(FxManager.EFxId.RB_FIRE, m_vBluePos);
		FxManager.instance.EmitFx(FxManager.EFxId.RED_FIRE, m_vRedPos);
	}
	
	private void UpdateFlyToMonster()
	{
		//czy pocisk obiektu
		if( m_COTargetMonster )
		{
			m_fTimer += LogicManager.deltaTime;
			
			// While flight time remains, each point is pulled toward the monster's current
			// position on every tick, so a moving target is followed; both points are drawn at a
			// fixed height of 2.
			if( m_fTimer < m_fFlyToMonsterTime )
			{
				float fDelta = m_fTimer/m_fFlyToMonsterTime;
				
				m_vDir = m_COTargetMonster.Position - m_vRedPos;
				m_vRedPos += m_vDir * (m_vDir.magnitude * fDelta);
				
				m_vDir = m_COTargetMonster.Position - m_vBluePos;
				m_vBluePos += m_vDir * (m_vDir.magnitude * fDelta);
				
				m_vRedPos.y = 2.0f;
				m_vBluePos.y = 2.0f;
				
				FxManager.instance.EmitFx(FxManager.EFxId.RB_FIRE, m_vBluePos);
				FxManager.instance.EmitFx(FxManager.EFxId.RED_FIRE, m_vRedPos);
			}
			else
			{
				// Once the flight time is up, the full weapon power is applied; a kill is reported
				// only if a parent tower exists.
				if( m_COTargetMonster.EvHitByBullet( m_fBulletPower ) && m_COParentTower )
				{
					m_COParentTower.EvKillMonster( m_COTargetMonster );
				}
				Destroy( gameObject );
			}
		}
		else//monster dla ktorego byly strzelane pociski, zniknal
		{
			//samoniszczenie pocisku
			Destroy( gameObject );
		}
	}
	
	private void UpdateStayOnTop()
	{
		m_fTimer += LogicManager.deltaTime;
		if(m_fTimer >= m_fTimeStayOnTop)
		{
			m_fTimer = 0.0f;
			m_eShootState = EShootState.GOING_TO_MONSTER;
		}
		
		FxManager.instance.EmitFx(FxManager.EFxId.RB_FIRE, m_vBluePos);
		FxManager.instance.EmitFx(FxManager.EFxId.RED_FIRE, m_vRedPos);
	}
	
	private void UpdateStayOnTop1()
	{
		m_fTimer += LogicManager.deltaTime;
		// During the pause the points stay where the rise left them and are redrawn every tick.
		if(m_fTimer < m_fTimeStayOnTop)
		{
			FxManager.instance.EmitFx(FxManager.EFxId.RB_FIRE, m_vBluePos);
			FxManager.instance.EmitFx(FxManager.EFxId.RED_FIRE, m_vRedPos);
		}
		else
		{
			// If the original target is gone, the first monster in the tower's range is taken
			// instead; with none in range the target stays empty.
			if( !m_COTargetMonster && m_COParentTower )
			{
				//znajdz jakis cel
				List<MonsterManager.CMonsterDistPair> vColliders = new List<MonsterManager.CMonsterDistPair>();
				m_COParentTower.GetMonstersInRange( ref vColliders );
				if( vColliders.Count > 0 )
				{
					//wybieram pierwszy z brzegi cel do wycelowania do niego
					m_COTargetMonster = vColliders[0].m_COObj;
				}
			}
			
			if( m_COTargetMonster )//ostatnio widziany przeciwnik, cel
			{
				float fDelta = 0.0f;
				//obliczam krok dla jednej danej czastki, ile odleglosci musi pokonac
				//pocisk czerwony
				m_vDir = m_COTargetMonster.Position - m_vRedPos;
				// The path from each point to the target is split into m_nNumFromTo equal steps,
				// so the last particle lands on the monster. Example: a target 4 units away with
				// 20 steps gives 0.2 per step.
				fDelta = m_vDir.magnitude / m_nNumFromTo;
				m_vDir.Normalize();
				m_vDir *= fDelta;
				for(int i=0; i<m_nNumFromTo; ++i)
				{
					m_vRedPos += m_vDir;
					FxManager.instance.EmitFx(FxManager.EFxId.RED_FIRE, m_vRedPos);
				}
			
				//pocisk niebieski
				m_vDir = m_COTargetMonster.Position - m_vBluePos;
				fDelta = m_vDir.magnitude / m_nNumFromTo;
				m_vDir.Normalize();
				m_vDir *= fDelta;
				for(int i=0; i<m_nNumFromTo; ++i)
				{
					m_vBluePos += m_vDir;
					FxManager.instance.EmitFx(FxManager.EFxId.RB_FIRE, m_vBluePos);
				}
				
				// Hit and kill report work as in the flight phase, only here the whole trail is
				// drawn within a single tick.
				if( m_COTargetMonster.EvHitByBullet( m_fBulletPower ) && m_COParentTower )
				{
					m_COParentTower.EvKillMonster( m_COTargetMonster );
				}
				Destroy( gameObject );
			}
			
			// Destroy takes effect at the end of the frame, so this still runs. It matters only
			// when no target was found, in which case GOING_TO_MONSTER destroys the bullet on its
			// next tick.
			m_fTimer = 0.0f;
			m_eShootState = EShootState.GOING_TO_MONSTER;
		}
	}
	
	private void UpdateStayOnTop2()
	{
		m_fTimer += LogicManager.deltaTime;
		if(m_fTimer < m_fTimeStayOnTop)//dopoki mozna utrzymac pocisk
		{
			FxManager.instance.EmitFx(FxManager.EFxId.RB_FIRE, m_vBluePos);
			FxManager.instance.EmitFx(FxManager.EFxId.RED_FIRE, m_vRedPos);
		}
		else
		{
			if( !m_COTargetMonster && m_COParentTower )
			{
				//znajdz jakis cel
				List<MonsterManager.CMonsterDistPair> vColliders = new List<MonsterManager.CMonsterDistPair>();
				m_COParentTower.GetMonstersInRange( ref vColliders );
				if( vColliders.Count > 0 )
				{
					//wybieram pierwszy z brzegi cel do wycelowania do niego
					m_COTargetMonster = vColliders[0].m_COObj;
				}
			}
			
			if( m_COTargetMonster )//ostatnio widziany przeciwnik, cel
			{
				float fDelta = 0.0f;
				//obliczam krok dla jednej danej czastki, ile odleglosci musi pokonac
				m_vDir = m_vBluePos - m_vRedPos;//ustalenie kierunku do celu
				m_fAmplitude = m_vDir.magnitude;//ustalam amplitude(rozciaglosc krzywej)
				m_vDir *= 0.5f;
				m_vStartPos = m_vRedPos + m_vDir;//srodek
				
				//normalny kierunek do celu
				m_vDir = m_COTargetMonster.Position - m_vStartPos;//wyliczam normalny kierunek do celu
				fDelta = m_vDir.magnitude / m_nNumFromTo;//wyliczam dystans, ktory trzeba pokonac na dana chwile
				m_vDir.Normalize();
				
				m_vDestPos = Vector3.Cross( m_vDir, Vector3.up);//iloczyn wektorowy pomiedzy wektorem kierunku a wektorem gory, daje wektor do tyłu
				m_vDir *= fDelta;
				float fTemp = 0;
				float fAmp = 0;
				float fCosAngle = 0;
				for( int i=1; i<=m_nNumFromTo; ++i )
				{
					fTemp = (float)i/(float)m_nNumFromTo;
					fAmp = m_fAmplitude*(1.0f-fTemp);
					m_vStartPos += m_vDir;//poczatkowa pozycja + wektor które wysiczylismy
					fCosAngle = Mathf.Cos( fTemp*m_fTotalAngles )*fAmp;
					m_vRedPos = m_vStartPos + m_vDestPos*fCosAngle;
					m_vBluePos = m_vStartPos + m_vDestPos*(-fCosAngle);
					FxManager.instance.EmitFx( FxManager.EFxId.RED_FIRE, m_vRedPos );
					FxManager.instance.EmitFx( FxManager.EFxId.RB_FIRE, m_vBluePos );
				}
			
				if( m_COTargetMonster.EvHitByBullet( m_fBulletPower ) && m_COParentTower )
				{
					m_COParentTower.EvKillMonster( m_COTargetMonster );
				}
				Destroy( gameObject );
			}
			
			m_fTimer = 0.0f;
			m_eShootState = EShootState.GOING_TO_MONSTER;
		}
	}
	
	private void CheckHitCollisions()
	{
		MonsterManager.instance.GetMonstersInRangeSorted( ref m_vColliders, m_vDestPos , 0.2f );
		//czy pocisk dotknal jakiejs jednostki
		if( m_vColliders.Count > 0 )
		{
			Monster monster = m_vColliders[0].m_COObj;
			//jednostka monstera zostaje trafiona
			monster.EvHitByBullet( GetPower( monster ) );
		}
	}
	
	private void OnDrawGizmos()
	{
	}
}
