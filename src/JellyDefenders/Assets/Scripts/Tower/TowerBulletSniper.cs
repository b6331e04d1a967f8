/*
 * Animates a sniper shot along a mesh strip by rewriting its UVs and vertex alphas each logic
 * tick. The texture scrolls as _Position falls from 1 toward -_SelectedLen. Once it passes that
 * point, a single damage check runs at the destination recorded when the shot was fired, and the
 * bullet is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[AddComponentMenu("Scripts/Tower/TowerBulletSniper")]
public class TowerBulletSniper : TowerBulletBase
{
	public float _Position = 1.0f;
	public float _SelectedLen = 0.5f;
    public float _BulletRadius = 0.2f;

	private Mesh mesh;
	private Vector2[] uvs;
	private Color[] colors;
   
	//Animation vars
	private float m_fSpeed = 0.8f;

    private List<MonsterManager.CMonsterDistPair> m_vColliders = new List<MonsterManager.CMonsterDistPair>();

	void Start () 
	{
		m_COTransform = transform;
		mesh = GetComponent<MeshFilter>().mesh;
		uvs = mesh.uv;
		colors = mesh.colors;
		_Position = 1.0f;
	}

	public override void LogicUpdate()
	{
		float shift1 = 0.0f;
		float shift2 = 0.0f;
		// The strip's vertices are taken as two equal rows: the first half at v = 0 and the second
		// half at v = 1, paired by index.
		int halfVertex = uvs.Length/2;
		float selStep = 1.0f/halfVertex;

		for(int i=0; i<=halfVertex-1; i++)
		{
			uvs[i].x = (shift1 + _Position);
			uvs[i].y = (-0.0f);
			uvs[i+halfVertex].x = (shift1 + _Position);
			uvs[i+halfVertex].y = (1.0f);
			// Neighbouring vertex pairs are 0.08 apart in u, offset together by _Position.
			shift1 += 0.08f;

			// Pairs beyond the first _SelectedLen fraction of the strip are made transparent,
			// which sets the visible length.
			if(shift2 > _SelectedLen)
			{
				colors[i].a			= 0.0f;
				colors[i+halfVertex].a = 0.0f;
			}
			else
			{
				colors[i].a			= 1.0f;
				colors[i+halfVertex].a = 1.0f;
			}
			
			shift2 += selStep;
		}
		
	    // _Position falls at the weapon's BulletSpeed. With _SelectedLen 0.5 and speed 0.8, the
	    // shot lasts (1 + 0.5) / 0.8 ≈ 1.9 seconds.
	    _Position -= m_fSpeed*LogicManager.deltaTime;

		mesh.uv = uvs;
		mesh.colors = colors;

		if(_Position <= -_SelectedLen)
		{
            CheckHitCollisions();
		    Destroy(gameObject);
		}
	}

    public override float InitBullet(TowerWeapon weapon, Monster monster, Tower tower)
	{
		m_COTransform = transform;
		m_COParentTower = tower;
		m_vDestPos = monster.Position;
		
		m_vStartPos = tower.transform.position + weapon.ShootOffset;
        m_COTransform.position = m_vStartPos;
        m_vDir = m_vDestPos - m_vStartPos;
        float distance = m_vDir.magnitude;
        m_vDir.Normalize();

        m_fBulletPower = weapon.WeaponMaxPower;
        m_fSpeed = weapon.BulletSpeed;

        Vector3 v1 = new Vector3(-1.0f, 0.0f, 0.0f);
        Quaternion q;

        q = new Quaternion();
        // Turns the mesh so that its local -X axis points from the tower to the target.
        q.SetFromToRotation(v1, m_vDir);
        m_COTransform.rotation = q;

		// dzieki temu zawsze bedzie mniej wiecej ta sama dlugosc - w projekcie ma 200,0f
		_SelectedLen = distance / 4.301684f;

		return 0.0f;
    }
	
	private void CheckHitCollisions()
	{
	    // hit monsters - check only one monster, damage multiple isn't implemented
        MonsterManager.instance.GetMonstersInRangeSorted(ref m_vColliders, m_vDestPos, _BulletRadius);
	    if (m_vColliders.Count > 0)
	    {
            // Only the first returned monster within _BulletRadius of the recorded destination
            // takes damage.
            Monster monster = m_vColliders[0].m_COObj;
            if (monster.EvHitByBullet(GetPower(monster)))
                m_COParentTower.EvKillMonster(monster);
	    }
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawSphere(m_vDestPos, _BulletRadius);
	}
}
