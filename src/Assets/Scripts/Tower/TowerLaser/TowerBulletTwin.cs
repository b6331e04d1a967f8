/*
 * Laser bullet that lives as a beam from the tower to the target, made from a trail prefab whose
 * child objects mark the beam's start and end. Awake builds the trail and puts the bullet straight
 * into the exploding state, so LogicUpdate drives UpdateExploding. That update runs down the
 * active time, grows the bullet's scale toward the weapon's radius, and destroys the bullet when
 * time runs out. CheckHitExploding casts a ray between the beam ends and damages every monster on
 * it each call. Power is spread over the active time, so damage per call scales with frame time. A
 * monster's first hit also applies slow, plays its hit sound and triggers its laser effect; later
 * hits only deal damage.
 */
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

[AddComponentMenu("Scripts/Tower/TowerBulletTwin")]
public class TowerBulletTwin : TowerBulletBase
{
    protected float m_fSlow = 0.0f;
    protected float m_fSlowTime = 0.0f;
    protected float m_fBulletSpeed = 1f;
    protected float m_fBulletScaleRadius = 1f;
    protected float m_fBulletActiveTime = 1f;
    protected float m_fCurrentScale = 1f;
    protected float m_fDeltaScale;
    protected bool m_bIsKilled = false;  // zmienna uzywana podczas zestrzelenia
    protected bool m_bReachEndMoving = false;
    protected Vector3 m_vBasicScale;

    protected GameObject m_GOTrail = null;
    protected GameObject m_GOStartTrail = null;
    protected GameObject m_GOEndTrail = null;
    protected GameObject m_GOFxFly = null;
    protected Component[] m_FxFly = null;
    protected MeshRenderer m_COMeshObjMoving;
    protected MeshRenderer m_COMeshObjExploding;
    protected GameObject m_GOMovingObj;

    /// <summary>
    /// Monsters already hit by this beam; membership decides whether a hit counts as first and so
    /// applies slow.
    /// </summary>
    protected List<Monster> m_vHitObjList = new List<Monster>();
    /// <summary>
    /// Reused buffer for ray results, filled and cleared on every collision check.
    /// </summary>
    protected List<MonsterManager.CMonsterDistPair> m_vColliders = new List<MonsterManager.CMonsterDistPair>();

    public GameObject FxFly;
    public GameObject ObjMoving;
    public GameObject ObjExploding;
    public float TimeExplosionScale;
    public GameObject ObjectTrail;
    private GameObject m_GOLaser;
    private Vector3 m_vTmpVec = new Vector3();

    private const float LASER_LENGTH = 15;
    public FxManager.EFxId _FxDie;              // ID FX_DIE
    public float TrailLifeTime = 1f;

    #region Accesors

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
    #endregion

    #region Update
    public override void Awake()
    {
        m_COTransform = transform;
        // InitExplosion needs m_COTransform, so it is assigned first.
        InitExplosion();

        base.Awake();

    }
    
    public override void LogicUpdate()
    {
        if (Level.instance.StageState == Level.EGameState.MODE_NORMAL)
            UpdateExploding();
    }

    #endregion

    #region logika pocisku

    public  void UpdateTrail()
    {

        if (m_GOTrail)
        {
            // Neither endPos nor startPos is read; only the two trail children are moved.
            Vector3 endPos = new Vector3(m_COTransform.position.x,
                                              HelperClass.instance.TOW_DEF_MIN_Y + HelperClass.instance.TOW_DEF_MAX_Y,
                                              m_COTransform.position.z);

            m_GOEndTrail.transform.position = m_COTransform.position;

            Vector3 startPos = new Vector3();

            startPos.x = m_vStartPos.x;
            startPos.y = HelperClass.instance.TOW_DEF_MIN_Y + HelperClass.instance.TOW_DEF_MAX_Y;
            startPos.z = m_vStartPos.z;

            m_GOStartTrail.transform.position = m_vStartPos;            
        }


    }

    // inicjalizuje wybuch
    public void InitExplosion()
    {
        if (ObjectTrail)
        {
            // The trail is both the beam's visual and the holder of the Laser_Start and Laser_End
            // children that InitBullet looks up.
            m_GOTrail = m_GOLaser = Instantiate(ObjectTrail, m_COTransform.position, ObjectTrail.transform.rotation) as GameObject;
            m_GOLaser.transform.parent = m_COTransform;
        }
        else
            Debug.LogError("Laser musi miec ustawionego traila");

        // The bullet is put into the exploding state here, so the beam deals damage from its first
        // update.
        m_eBulletState = EBulletState.STATE_EXPLODING;
        m_vBasicScale = m_COTransform.localScale;
    }

    // update eksplodowania
    public override void UpdateExploding()
    {
        m_fBulletActiveTime -= LogicManager.deltaTime;
        if (m_fBulletActiveTime > 0)
        {
            
            if(TimeExplosionScale > 0)
            {
                // TimeExplosionScale is consumed as a countdown, so growth happens only once per
                // instance. On the frame it runs out, the scale snaps to exactly
                // m_fBulletScaleRadius.
                TimeExplosionScale -= LogicManager.deltaTime;
                if(TimeExplosionScale > 0)
                    m_fCurrentScale += m_fDeltaScale * LogicManager.deltaTime;
                else
                    m_fCurrentScale = m_fBulletScaleRadius;
                m_COTransform.localScale = new Vector3(m_fCurrentScale, m_fCurrentScale, m_fCurrentScale);
            }
            
        }
        else
            EvDestroy();
    }

    // sprawdza kolizje dla wybuchu
    public override void CheckHitExploding()
    {
        if (m_fBulletActiveTime > 0)
        {
            // The ray runs between the two trail children, so it follows wherever InitBullet
            // placed the beam.
            MonsterManager.instance.GetMonstersRayCollision(ref m_vColliders, m_GOStartTrail.transform.position, m_GOEndTrail.transform.position);

            for (int i = 0; i < m_vColliders.Count; i++)
            {
                if (m_vHitObjList.Contains(m_vColliders[i].m_COObj))
                    OnHitExploding(m_vColliders[i].m_COObj, false);
                else
                {
                    m_vHitObjList.Add(m_vColliders[i].m_COObj);
                    OnHitExploding(m_vColliders[i].m_COObj, true);
                    // mowi do obiektu ze zostal trafiony laserem zeby bylo podpiete FXa
                    m_vColliders[i].m_COObj.EvHitByLaser();
                }
                
            }

            // Clearing the buffer keeps results from this call out of the next.
            m_vColliders.Clear();   
        }
 
    }
   

    #endregion
    #region Init

    // -------------------------------------------------------------------------------
    // Ustawia pocisk na miejscu, lotem prostym pod stalym katem
    // --------------------------------------------------------------------------------
    public override float InitBullet(TowerWeapon weapon, Monster monster, Tower tower)
    {
        return InitBullet(weapon, monster.Position, tower);
    }

    // --------------------------------------------------------------------------------
    // Ustawia pocisk w danym punkcie
    // -------------------------------------------------------------------------------
    public override float InitBullet(TowerWeapon weapon, Vector3 target, Tower tower)
    {
       
        m_COParentTower = tower;
        m_vDestPos = target;
        m_vStartPos = tower.transform.position + weapon.ShootOffset;
        m_COTransform.position = m_vStartPos;

		// oblicz dystans od startu do konca
		m_vDir = m_vDestPos - m_vStartPos;
        float distance = m_vDir.magnitude;
        m_vDir.Normalize();

        m_fBulletPower = weapon.WeaponMaxPower;

        m_fBulletSpeed = weapon.BulletSpeed;

        m_fBulletScaleRadius = weapon.BulletScaleRadius;

        m_fBulletActiveTime = weapon.BulletActiveTime;

        m_fSlow = weapon.Slow;

        m_fSlowTime = weapon.SlowTime;

        // Laser_End is searched for under Laser_Start, not directly under the laser root.
        m_GOStartTrail = m_GOLaser.transform.FindChild("Laser_Start").gameObject;
        m_GOEndTrail = m_GOStartTrail.transform.FindChild("Laser_End").gameObject;

        if (!m_GOEndTrail || !m_GOStartTrail)
            Debug.Log("Nie znalazl konca lub poczatku");
        
        m_vTmpVec = Vector3.zero;
        m_vTmpVec.x = -1f;
        Quaternion q = new Quaternion();
        // The trail art points along negative x, so it is rotated from -X onto the shot direction.
        q.SetFromToRotation(m_vTmpVec, m_vDir);
		m_GOStartTrail.transform.rotation = q;
        m_GOStartTrail.transform.position = m_vStartPos;
        
        m_vTmpVec = m_vDestPos + weapon.ShootOffset;
        // The end point is dropped to the minimum tower Y, so the beam runs from the muzzle down
        // to ground level at the target.
        m_vTmpVec.y = HelperClass.instance.TOW_DEF_MIN_Y;
        m_GOEndTrail.transform.position = m_vTmpVec;
        
        if (m_fBulletActiveTime > 0)
            m_fBulletPower = m_fBulletPower / m_fBulletActiveTime;

        if(TimeExplosionScale > 0)
            m_fDeltaScale = (m_fBulletScaleRadius - m_fCurrentScale) / TimeExplosionScale;

        return distance;
    }

    #endregion

    public override float GetPower(Monster monster)
    {
        if (m_eBulletState == EBulletState.STATE_EXPLODING)
        {
            if (m_COMeshObjExploding)
            {
                // When an exploding mesh is set, damage falls off linearly with distance from the
                // bullet's centre, reaching 0 at the mesh's x extent plus the monster's radius.
                return m_fBulletPower * LogicManager.deltaTime * (1.0f - (m_COTransform.position - monster.Position).magnitude/ (m_COMeshObjExploding.renderer.bounds.extents.x + monster.Radius));
            }
            else
            {
                // Without a mesh, damage is the per-second rate times the frame time: at 15 per
                // second and a 0.02 second frame, that is 0.3.
                return m_fBulletPower * LogicManager.deltaTime;
            }
           
        }
        else
        {
            // Outside the exploding state the full stored power is returned.
            return m_fBulletPower;
        }
        
    }

    public float GetExplosionRadius()
    {
        if (m_COMeshObjExploding)
        {
            return m_COMeshObjExploding.bounds.extents.x;
        }
        else
        {
            return 0f;
        }
    }
    #region FxManager

    // metoda włacza lub wyłącza FxFly
    public void EnableFxFly(bool enable_fx)
    {
        if (m_GOFxFly)
        {
            
            // Every entry in m_FxFly is cast to ParticleEmitter by the foreach.
            foreach (ParticleEmitter pe in m_FxFly)
            {
                pe.emit = enable_fx;
            }
        }
    
    }

	public void EmitFXDie()
	{
        if (_FxDie != FxManager.EFxId.NONE)
			FxManager.instance.EmitFx(_FxDie, m_COTransform.position);
	}

    // metoda jest wykonywana gdy meteor uderzy w ziemie lub w przeciwnika
    public void UnparentFxFly()
    {
        if (m_GOFxFly)
        {          
            FxManager.instance.AddFx(m_GOFxFly);
        }

        if (ObjectTrail)
        {
            UpdateTrail();

            if (TrailLifeTime > 0)
            {
                // The trail gets a timed lifetime and is handed to FxManager, so the visual can
                // outlive this bullet.
                LifeTime lt = m_GOTrail.AddComponent<LifeTime>();
                lt.SetLifeTime(TrailLifeTime);
                FxManager.instance.AddFx(m_GOTrail);
            }

        }
    }

    #endregion
    
    void OnDrawGizmos()
    {
        if (m_GOStartTrail)
            Gizmos.DrawLine(m_GOStartTrail.transform.position, m_GOEndTrail.transform.position);
    }

    #region DelegateEvents

    // Metoda wykonywana podczas trafienia w cel
    public void OnHitMoving(Monster monster)
    {
        // sprawdza czy wieza moze atakowac obiekt element DBA
        if (COParentTower.CheckTarget(monster))
        {
            // An active time of exactly 0 means an instant shot, which counts as a first hit and
            // applies slow.
            if (m_fBulletActiveTime == 0)
            {
                HitMonster(monster, true);
            }
            else
            {
                HitMonster(monster, false);
            }

            // A moving bullet with active time left turns into a beam at the monster's position. A
            // moving bullet without active time ends with its death effect and is destroyed.
            if (m_eBulletState == EBulletState.STATE_MOVING && m_fBulletActiveTime > 0)
            {
                m_COTransform.position = monster.Position;
          
                InitExplosion();
            }
            else if (m_eBulletState == EBulletState.STATE_MOVING)
            {
                m_bIsKilled = true;
           
                EnableFxFly(false);
                UnparentFxFly();
    
                EmitFXDie();
  
                EvDestroy();
            }
        }

   

    }

    // Metoda wykonywana podczas trafienia w cel
    public  void OnHitExploding(Monster monster, bool bHitFirstTime)
    {
        // sprawdza czy wieza moze atakowac obiekt element DBA
        if (COParentTower.CheckTarget(monster))
        {
            HitMonster(monster, bHitFirstTime);
        }

      
    }

    public  override void HitMonster(Monster monster, bool bHitFirstTime)
    {
        if (bHitFirstTime)
        {
            SoundManager.instance.PlaySound(monster.SfxHit);
            // Only the first hit passes slow time and strength; both branches credit the tower
            // with any kill.
            if(monster.EvHitByBullet(GetPower(monster), SlowTime, Slow))
                COParentTower.EvKillMonster(monster);
        }
        else
        {
            if (monster.EvHitByBullet(GetPower(monster)))
               COParentTower.EvKillMonster(monster);
        }
    }
    #endregion
}
