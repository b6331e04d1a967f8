/*
 * Hitscan bullet: InitBullet stores the tower, target and the weapon's full power. On the first
 * late update in MODE_NORMAL it plays _FxID at the target, applies the damage, reports a kill to
 * the tower and destroys itself.
 */
using UnityEngine;

using System.Collections.Generic;

[AddComponentMenu("Scripts/Tower/TowerBulletInstantHit" )]
public class TowerBulletInstantHit : TowerBulletBase
{
	public FxManager.EFxId					_FxID;
	private Monster							m_COTargetMonster	= null;
	private List<MonsterManager.CMonsterDistPair>	m_vColliders		= new List<MonsterManager.CMonsterDistPair>();
		
	public override void Awake ()
	{
		base.Awake ();
	}
	
	public override void LogicLateUpdate ()
	{
		if( Level.instance.StageState == Level.EGameState.MODE_NORMAL )
		{
			if( m_COTargetMonster != null )
			{
				FxManager.instance.EmitFx( _FxID, m_COTargetMonster.Position );
				//jednostka monstera zostaje trafiona
				if( m_COTargetMonster.EvHitByBullet( m_fBulletPower ) && m_COParentTower )
				{
					m_COParentTower.EvKillMonster( m_COTargetMonster );
				}
			}
			// Destroyed even when there is no target, so each bullet makes at most one hit.
			// Outside MODE_NORMAL it simply waits.
			Destroy( gameObject );
		}
	}

	/// <summary>
	/// Returns 0 as the distance, since nothing travels.
	/// </summary>
	public override float InitBullet (TowerWeapon weapon, Monster monster, Tower tower)
	{
		m_COParentTower = tower;
		
		m_vStartPos = tower.transform.position + weapon.ShootOffset;
		
		m_COTargetMonster = monster;
		m_fBulletPower = weapon.WeaponMaxPower;	
		
		return 0.0f;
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
