/*
 * Deals an instant hit: on its first normal-mode logic tick, the bullet draws a dotted line of
 * effects from its own position to the target. It then applies the weapon's full power and
 * destroys itself, whether or not a target is set.
 */
using UnityEngine;


/// <summary>
/// Class with basic tower's bullet with attack range</summary>
[AddComponentMenu("Scripts/Tower/TowerBulletSingle")]
public class TowerBulletSingle : TowerBulletBase
{

	public FxManager.EFxId _FxID;

	private Monster	m_COTargetMonster;
	private int		m_nNumFromTo	= 20;
	
	void Start () 
	{
	}
	
	public override void LogicUpdate()
	{
        if (Level.instance.StageState == Level.EGameState.MODE_NORMAL)
        {
            UpdateStayOnTop1();
        }
    }
	
    public override float InitBullet(TowerWeapon weapon, Monster monster, Tower tower)
	{
		m_COParentTower = tower;
		m_vStartPos = transform.position;
		m_COTargetMonster = monster;
		m_fBulletPower = weapon.WeaponMaxPower;
        return 0.0f;
	}
    private void UpdateStayOnTop1()
    {
        if (m_COTargetMonster)
        {
            float t = 0.0f;
			m_vDir = m_COTargetMonster.Position - m_vStartPos;
            // The line is split into 20 equal steps. For a distance of 10, effects are emitted at
            // 0.5, 1.0, … 10, so the last one lands on the target.
            t = m_vDir.magnitude / m_nNumFromTo;
			m_vDir.Normalize();
			m_vDir *= t;
		
            for (int i = 0; i < m_nNumFromTo; i++)
            {
                m_vStartPos += m_vDir;
                FxManager.instance.EmitFx(_FxID, m_vStartPos);
            }
            // A kill is reported only when a parent tower exists.
            if (m_COTargetMonster.EvHitByBullet(m_fBulletPower) == true && m_COParentTower)
            {
                m_COParentTower.EvKillMonster(m_COTargetMonster);
            }
        }

        Destroy(gameObject);
    }
void OnDrawGizmos()
{
}
}
