/*
 * Fires a lobbed shell that flies in a straight line from the tower to a fixed point and then
 * turns into a growing area explosion. InitBullet fills the flight parameters through InitBullet2,
 * then turns the weapon's speed value into a flight time. UpdateMoving moves the root along the
 * line while the visible mesh is pushed sideways along a sine arc. On arrival, InitExplosion swaps
 * the flying mesh for the exploding one and hands the fly effects and trail to FxManager. From
 * then on, UpdateExploding scales the blast and CheckHitExploding damages monsters in range each
 * tick until the active time runs out. The first hit on a monster also applies slow; later hits
 * deal only per-tick damage.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


/// <summary>
/// Class with basic tower's bullet with attack lob capability</summary>
[AddComponentMenu("Scripts/Tower/TowerBulletLob")]
public class TowerBulletLob : TowerBulletBase
{
    
	public GameObject FxFly;
	public GameObject ObjMoving;
	public GameObject ObjExploding;

	/// <summary>
	/// This public field is consumed in place by UpdateExploding. Once an explosion has finished
	/// growing, the field is no longer positive.
	/// </summary>
	public float TimeExplosionScale;

	public GameObject ObjectTrail;

	public FxManager.EFxId _FxDie;
	protected float m_fSlow = 0.0f;
	protected float m_fSlowTime = 0.0f;

	/// <summary>
	/// The scale increase per second while the explosion grows, computed in InitExplosion.
	/// </summary>
	protected float m_fDeltaScale = 0.0f;

	protected bool m_bIsKilled = false;
	protected bool m_bReachEndMoving = false;

	protected Vector3 m_vBasicScale;
	/// <summary>
	/// InitBullet2 first loads the weapon's BulletSpeed here, and InitBullet then replaces it with
	/// distance / BulletSpeed in units per second.
	/// </summary>
	protected float m_fBulletSpeed = 1.0f;
	protected float m_fBulletScaleRadius = 1.0f;
	protected float m_fBulletActiveTime = 1.0f;
	protected float m_fCurrentScale = 1.0f;

	protected GameObject m_GOTrail;
	protected GameObject m_GOStartTrail;
	protected GameObject m_GOEndTrail;

	public float TrailLifeTime = 1.0f;

	protected GameObject m_GOFxFly;
	protected ParticleEmitter[] m_FxFly;
	
	protected MeshRenderer m_COMeshObjMoving;
	protected MeshRenderer m_COMeshObjExploding;
    protected GameObject m_GOMovingObj;

	protected List<Monster> m_vHitObjList = new List<Monster>();
    protected List<MonsterManager.CMonsterDistPair> m_vColliders = new List<MonsterManager.CMonsterDistPair>();

    /// <summary>
    /// The total flight distance, used as the denominator of the arc progress in UpdateMoving.
    /// </summary>
    private float m_fDistance;
    private GameObject m_GOMesh;
    /// <summary>
    /// The peak sideways displacement of the flying mesh, reached at the midpoint of the flight.
    /// </summary>
    private float m_fMaxZ = 0.5f;
    private Vector3 m_vTmpVec;
 
    /// <summary>
    /// Returns 0 until InitExplosion has created the exploding mesh. After that it returns the mesh
    /// bounds' x extent, the same radius the hit tests use.
    /// </summary>
    public float ExplosionRadius
    {
        get
        {
            if(m_COMeshObjExploding)
                return m_COMeshObjExploding.bounds.extents.x;
            
            return 0.0f;
        }
    }
    
    public float Slow
    {
        get { return m_fSlow; }
        set { m_fSlow = value; }
    }

    public float SlowTime
    {
        get { return m_fSlowTime; }
        set { m_fSlowTime = value; }
    }

    /// <summary>
    /// Creates the flying particle effect and the moving mesh as children of this bullet.
    /// InitBullet later relies on the moving mesh existing.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_COTransform = transform;
        if (FxFly)
        {
            m_GOFxFly = (GameObject)Instantiate(FxFly, m_COTransform.position, Quaternion.identity);
            m_GOFxFly.transform.parent = m_COTransform;
            m_FxFly = m_GOFxFly.GetComponentsInChildren<ParticleEmitter>();
        }
		
        if (ObjMoving)
        {
            m_GOMovingObj = Instantiate(ObjMoving, m_COTransform.position, ObjMoving.transform.rotation) as GameObject;
            m_GOMovingObj.transform.parent = m_COTransform;
            m_COMeshObjMoving = m_GOMovingObj.GetComponent<MeshRenderer>();
        }
        else
            Debug.LogError("Nie ustawiono obiektu dla pocisku poruszajacego sie");
    }

    public override void UpdateMoving()
    {
        float fBulletDistance = m_fBulletSpeed * LogicManager.deltaTime;
       
        float fLen = (m_vDestPos - m_COTransform.position).magnitude;
        if (fLen > fBulletDistance)
        {
            m_COTransform.position += m_vDir * fBulletDistance;
            m_vTmpVec = Vector3.zero;
            // Progress is 1 - remaining / total. For example, with a total of 6 and 3 remaining,
            // sin(PI * 0.5) = 1 gives the full 0.5 offset. At the start and at the end, the offset
            // is 0.
            m_vTmpVec.z = m_fMaxZ* Mathf.Sin(Mathf.PI * (1.0f - fLen / m_fDistance));
            m_vTmpVec = m_COTransform.position + m_vTmpVec;
            HelperClass.instance.CalcPosY(ref m_vTmpVec);
            // Only the visible mesh and the effect follow the arc; the root transform stays on the
            // straight line.
            m_GOMesh.transform.position = m_vTmpVec;
            if (m_GOFxFly)
                m_GOFxFly.transform.position = m_vTmpVec;
        }
        else
        {
            m_vTmpVec = m_vDestPos;
            HelperClass.instance.CalcPosY(ref m_vTmpVec);
            m_COTransform.position = m_vTmpVec;
            m_GOMesh.transform.position = m_vTmpVec;

            m_bReachEndMoving = true;

            // With no active time left, the shell just plays its death effect and disappears
            // without exploding.
            if (m_fBulletActiveTime <= 0.0f)
            {
                EnableFxFly(false);
                EmitFXDie();
                EvDestroy();
            }
            else
            {
                InitExplosion();
            }
        }

        // Both trail ends are kept at the summed TOW_DEF_MIN_Y + TOW_DEF_MAX_Y height, so the
        // trail stays flat between the start and the shell's current ground position.
        if (m_GOTrail)
        {
            Vector3 vTrailPos = new Vector3(m_COTransform.position.x, (HelperClass.instance.TOW_DEF_MIN_Y + HelperClass.instance.TOW_DEF_MAX_Y), m_COTransform.position.z);
            m_GOEndTrail.transform.position = vTrailPos;
            vTrailPos.x = m_vStartPos.x;
            vTrailPos.y = HelperClass.instance.TOW_DEF_MIN_Y + HelperClass.instance.TOW_DEF_MAX_Y;
            vTrailPos.z = m_vStartPos.z;
            m_GOStartTrail.transform.position = vTrailPos;
        }

    }
    /// <summary>
    /// Empty on purpose: a lobbed shell deals no damage in flight, only after InitExplosion.
    /// </summary>
    public override void CheckHitMoving()
    {

    }

    public override float InitBullet(TowerWeapon weapon, Vector3 target, Tower tower)
    {
        m_fDistance = InitBullet2(weapon, target, tower);
        // Uses the moving mesh created in Awake; UpdateMoving positions this object along the arc.
        m_GOMesh = m_COMeshObjMoving.transform.gameObject;
        // After this, weapon.BulletSpeed acts as the flight time. For example, a distance of 6
        // with BulletSpeed 2 gives 3 units per second and lands after 2 seconds. A distance of 0
        // lands on the first tick.
        m_fBulletSpeed = m_fDistance / m_fBulletSpeed;
        return m_fDistance;
    }
    public override float InitBullet(TowerWeapon weapon, Monster monster, Tower tower)
    {
        return InitBullet(weapon, monster.Position, tower);
    }

    public void UpdateTrail()
    {
        if (m_GOTrail)
        {
            Vector3 vTrailPos = new Vector3(m_COTransform.position.x, HelperClass.instance.TOW_DEF_MIN_Y + HelperClass.instance.TOW_DEF_MAX_Y, m_COTransform.position.z);
            m_GOEndTrail.transform.position = m_COTransform.position;
            vTrailPos.x = m_vStartPos.x;
            vTrailPos.y = HelperClass.instance.TOW_DEF_MIN_Y + HelperClass.instance.TOW_DEF_MAX_Y;
            vTrailPos.z = m_vStartPos.z;
            m_GOStartTrail.transform.position = m_vStartPos;
        }
    }

    public override void UpdateExploding()
    {
        m_fBulletActiveTime -= LogicManager.deltaTime;
        // The scale grows only while both the active time and the growth time remain. On the tick
        // growth ends, the scale snaps to m_fBulletScaleRadius so accumulated deltaTime steps
        // cannot overshoot.
        if (m_fBulletActiveTime > 0.0f && TimeExplosionScale > 0.0f)
        {
            TimeExplosionScale -= LogicManager.deltaTime;

            if (TimeExplosionScale > 0.0f)
            {
                m_fCurrentScale += m_fDeltaScale * LogicManager.deltaTime;
            }
            else
            {
                m_fCurrentScale = m_fBulletScaleRadius;
            }

            m_COTransform.localScale = new Vector3(m_fCurrentScale, m_fCurrentScale, m_fCurrentScale);
        }
    }

    public override void CheckHitExploding()
    {
        if (m_fBulletActiveTime > 0.0f)
        {
            // testy na kolizje
            MonsterManager.instance.GetMonstersInRangeSorted(ref m_vColliders, m_COTransform.position, m_COMeshObjExploding.renderer.bounds.extents.x);
            // Monsters within the exploding mesh's x extent are checked. Each one is hit every
            // tick, but only the first contact carries the slow.
            if(m_vColliders.Count > 0)
            {
                for (int i = 0; i < m_vColliders.Count; i++)
                {
                    if (m_vHitObjList.Contains(m_vColliders[i].m_COObj))
                    {
                        OnHitExploding(m_vColliders[i].m_COObj, false);
                    }
                    else
                    {
                        m_vHitObjList.Add(m_vColliders[i].m_COObj);
                        OnHitExploding(m_vColliders[i].m_COObj, true);
                    }
                }
            }
            
            m_vColliders.Clear();
        }
        else
        {
            // When the active time ends, the number of distinct monsters hit is reported before
            // the bullet is destroyed.
            JDAchievements.instance.EvBulletRedHit(m_vHitObjList.Count);
            EvDestroy();
        }
    }

    public void InitExplosion()
    {
        // The flying mesh is removed so that only the explosion mesh remains under this transform.
        Destroy(m_COMeshObjMoving.gameObject);
        if (ObjExploding)
        {
            GameObject go = Instantiate(ObjExploding, m_COTransform.position, ObjExploding.transform.rotation) as GameObject;
            go.transform.parent = transform;
            m_COMeshObjExploding = go.GetComponent<MeshRenderer>();
        }
        else
            Debug.LogError("Obiekt exploduje a nie ma ustawionego obiektu ekspolozji");

        m_eBulletState = EBulletState.STATE_EXPLODING;
        m_vBasicScale = m_COTransform.localScale;
        // Power becomes damage per second, spread over the active time. For example, 10 power over
        // 2 seconds gives 5 per second. Active time is positive here because UpdateMoving calls
        // this only when it is.
        m_fBulletPower = m_fBulletPower / m_fBulletActiveTime;

        // zabij particle
        EnableFxFly(false);
        UnparentFxFly();

        // emituj fx na mapie
        EmitFXDie();

        if (TimeExplosionScale > 0.0f)
        {
            // m_fCurrentScale starts at 1, so a radius of 3 over 0.5 seconds grows at 4 per
            // second.
            m_fDeltaScale = (m_fBulletScaleRadius - m_fCurrentScale) / TimeExplosionScale;
        }
        else
        {
            // With no growth time, the explosion jumps straight to its final scale.
            m_COTransform.localScale = m_vBasicScale * m_fBulletScaleRadius;
        }
    }

   
   
    /// <summary>
    /// Records the start at the tower plus the shoot offset, moves the bullet there, and stores the
    /// unit direction. It loads power, speed, radius, active time and slow from the weapon. It
    /// returns the straight distance to the target.
    /// </summary>
    public float InitBullet2(TowerWeapon weapon, Vector3 vMonsterPos, Tower tower)
    {
        m_COParentTower = tower;
        m_vDestPos = vMonsterPos;
        
        m_vStartPos = tower.transform.position + weapon.ShootOffset;
        m_COTransform.position = m_vStartPos;
        m_vDir = m_vDestPos - m_vStartPos;
        float distance = m_vDir.magnitude;
        m_vDir.Normalize();

        // obczaj wszystkie parametry
        
        m_fBulletPower = weapon.WeaponMaxPower;
        m_fBulletSpeed = weapon.BulletSpeed;
        m_fBulletScaleRadius	= weapon.BulletScaleRadius;
        m_fBulletActiveTime		= weapon.BulletActiveTime;
        m_fSlow					= weapon.Slow;
        m_fSlowTime				= weapon.SlowTime;
        
       
        if (ObjectTrail)
        {
            Vector3 vTrailVec;
            m_GOTrail = Instantiate(ObjectTrail) as GameObject;
            m_GOTrail.transform.parent = transform;
            // The end piece is looked up under the start piece, not under the trail root.
            m_GOStartTrail = m_GOTrail.transform.FindChild("Laser_Start").gameObject;
            m_GOEndTrail = m_GOStartTrail.transform.FindChild("Laser_End").gameObject;
            if (!m_GOEndTrail || !m_GOStartTrail)
            {
                Debug.Log("Nie znalazl konca lub poczatku");
            }
            vTrailVec = new Vector3();
            vTrailVec.x = -1.0f;
            Quaternion qTrailRotation;
            qTrailRotation = new Quaternion();
            // Rotates the trail's start piece so that its local -X axis points along the flight
            // direction.
            qTrailRotation.SetFromToRotation(vTrailVec, m_vDir);
            m_GOStartTrail.transform.rotation = qTrailRotation;
            vTrailVec = m_vStartPos;
            vTrailVec.y = HelperClass.instance.TOW_DEF_MAX_Y;
            m_GOStartTrail.transform.position = vTrailVec;
            m_GOEndTrail.transform.position = vTrailVec;
        }

        return distance;
    }


    public override float GetPower(Monster monster)
    {
         if (m_eBulletState == EBulletState.STATE_EXPLODING)
         {
            if (m_COMeshObjExploding)
            {
                // Damage falls off linearly with distance from the centre. For example, at 5 per
                // second and deltaTime 0.02, a monster at the centre takes 0.1, and one halfway to
                // (explosion extent + monster radius) takes 0.05. Beyond that sum the result turns
                // negative.
                return m_fBulletPower * LogicManager.deltaTime * (1.0f - (m_COTransform.position - monster.Position).magnitude / (m_COMeshObjExploding.renderer.bounds.extents.x + monster.Radius));
            }
            else
            {
                return m_fBulletPower * LogicManager.deltaTime;
            }
        }

        // Outside the exploding state, the full weapon power is returned.
        return m_fBulletPower;
    
    }
	public void EnableFxFly(bool enable_fx)
	{
	    if (m_GOFxFly)
	    {
	        for (int i = 0; i < m_FxFly.Length; i++)
	        {
	            m_FxFly[i].emit = enable_fx;
	        }
	    }
	}
	public void EmitFXDie()
	{
		if(_FxDie!=FxManager.EFxId.NONE)
			FxManager.instance.EmitFx(_FxDie, m_COTransform.position);
	}

    public void UnparentFxFly()
	{
		// The fly effect and the trail are passed to FxManager so they can outlive this bullet.
		// The trail also gets a LifeTime component.
		if(m_GOFxFly)
		{
            FxManager.instance.AddFx(m_GOFxFly);
		}
        if (ObjectTrail)
        {
            UpdateTrail();
            // The trail is given a lifetime and passed to FxManager only when TrailLifeTime is
            // positive.
            if (TrailLifeTime > 0.0f)
            {
                LifeTime lifeTime;
                lifeTime = m_GOTrail.AddComponent<LifeTime>();
                lifeTime.SetLifeTime(TrailLifeTime);

                FxManager.instance.AddFx(m_GOTrail);
            }
        }	
	}
   
    void OnDrawGizmos()
    {
        switch (m_eBulletState)
        {
            case EBulletState.STATE_MOVING:
                if (m_COMeshObjMoving)
                {
                    Gizmos.DrawSphere(m_COTransform.position, m_COMeshObjMoving.renderer.bounds.extents.x);
                }
                break;
            case EBulletState.STATE_EXPLODING:
                if (m_COMeshObjExploding)
                {
                    Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
                    Gizmos.DrawWireSphere(m_COTransform.position, m_COMeshObjExploding.renderer.bounds.extents.x);
                }
                break;
        }
    }

   
    /// <summary>
    /// Damage goes only to monsters that the parent tower's CheckTarget accepts.
    /// </summary>
    public virtual void OnHitExploding(Monster monster, bool bHitFirstTime)
    {

        if (COParentTower.CheckTarget(monster))
        {
            HitMonster(monster, bHitFirstTime);
        }
    }

    public override void HitMonster(Monster monster, bool bHitFirstTime)
    {
        // The first contact plays the hit sound and applies SlowTime and Slow; repeat contacts
        // pass only the scaled power. Any kill is reported to the parent tower.
        if (bHitFirstTime)
        {
            SoundManager.instance.PlaySound(monster.SfxHit);
            if (monster.EvHitByBullet(GetPower(monster),SlowTime , Slow) == true)
            {
                COParentTower.EvKillMonster(monster);
            }
        }
        else
        {
            if (monster.EvHitByBullet(GetPower(monster)) == true)
            {
                COParentTower.EvKillMonster(monster);
            }
        }
    }
}
