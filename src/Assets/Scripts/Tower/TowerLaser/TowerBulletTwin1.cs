/*
 * Line-rendered laser that splits the weapon's active time into three equal phases: widening, full
 * width and narrowing. A fourth state ends it. Each phase scrolls the texture along the beam; the
 * narrowing phase also steps through animation rows. Collision runs in LogicLateUpdate during
 * normal play. It casts a ray from the tower's collider offset to the target and damages every
 * non-normal monster on the ray each frame while active time remains. On finishing, the number of
 * distinct monsters hit is reported to achievements and the bullet is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

[AddComponentMenu("Scripts/Tower/TowerBulletTwin1")]
public class TowerBulletTwin1 : TowerBulletBase
{
    private enum ELaserState                        // stany w jakich znajduje sie wiezyczka 
    {
        NOT_ACTIVE,
        FADE_IN,
        ACTIVE,
        FADE_OUT,
    }
    
    // parametry EDITOWALNE
    public float    _LaserWidth = 1f;               // rozmiar szerokosc lasera
    public LineRenderer _LineRenderer;              // RENDERER
    public int      _NumFrames = 4;                 // ilosc klatek animacji
    public float    _FrameSpeed = 2f;               // szybkosc animacji
    public float    _TailPerWorldUnit = 1f;         // skalowanie tekstury w osi X
    public float    _OffsetSpeedX;                  // szybkosc przemieszczania sie tekstury

    // Zmienne
    private float   m_fBulletActiveTime;            // czas aktywnosci postrzalu
    /// <summary>
    /// Starts in FADE_IN, so a new bullet begins by widening.
    /// </summary>
    private ELaserState m_eLaserState = ELaserState.FADE_IN; // stan wiezyczki

    private List<MonsterManager.CMonsterDistPair> m_vColliders = new List<MonsterManager.CMonsterDistPair>(); // LISTA MONSTEROW KTORE SA
    /// <summary>
    /// Distinct monsters hit by this laser; its count goes to achievements when the laser ends.
    /// </summary>
    private List<Monster> m_vHitObjList = new List<Monster>();
    private float       m_fCurrLaserWidth = 1f;     // obecna szerokosc lasera
    private float       m_fTimer;                   // czas postrzelu
    private float       m_fStateTime = 0f;          // czas stanu
    private float       m_fCurrOffsetX = 0f;        // offset textury
    private float       m_fFrameTimer = 0f;         // czas animacji
    private int         m_nCurrentFrame = 0;        // obecna klatka animacji laseru
    private Vector3     m_vCollStartPos = new Vector3();  // kolizja laserem

    #region Update

    public override void Awake()
    {
        base.Awake();

    }

    // Update podczas animacji lotu
    public override void UpdateMoving()
    {
            // zmniejsza czas aktywnosci wiezyczki
            m_fBulletActiveTime -= LogicManager.deltaTime;
            // sprawdza stan wiezyczki i aktualizuje ja
            switch (m_eLaserState)
            {
                case ELaserState.NOT_ACTIVE:
                    break;
                case ELaserState.FADE_IN:
                    UpdateFadeIn();
                    break;
                case ELaserState.ACTIVE:
                    UpdateActive();
                    break;

                case ELaserState.FADE_OUT:
                    UpdateFadeOut();
                    break;
            }
    }

    // update w ktorym jest sprwadzana kolizja monsterow z laserem
    public override void LogicLateUpdate()
    {
        if (Level.instance.StageState == Level.EGameState.MODE_NORMAL)
            HitMonsters();
    }
    #region stany wiezyczki

    // wiezyczka rosnie
    void UpdateFadeIn()
    {
        // Texture scrolling uses Time.deltaTime while the phase timers use LogicManager.deltaTime.
        m_fCurrOffsetX += _OffsetSpeedX * Time.deltaTime;
        m_fTimer += LogicManager.deltaTime;

        if (m_fTimer >= m_fStateTime)
        {
            m_fTimer = m_fStateTime;
            m_eLaserState = ELaserState.ACTIVE;

		    
        }
        // Width grows in proportion to elapsed time. With a state time of 0.5 and the timer at
        // 0.25, the width is half of _LaserWidth.
        m_fCurrLaserWidth = (m_fTimer / m_fStateTime) * _LaserWidth;
        
        _LineRenderer.SetWidth(m_fCurrLaserWidth, m_fCurrLaserWidth);
        _LineRenderer.material.mainTextureOffset = new Vector2(m_fCurrOffsetX, 0);

     
    }
    void UpdateActive()
    {
        m_fCurrOffsetX += _OffsetSpeedX * Time.deltaTime;
        m_fTimer -= LogicManager.deltaTime;
        if (m_fTimer <= 0f)
        {
            // The timer is refilled so the fade-out counts down over a full phase.
            m_fTimer = m_fStateTime;
            m_eLaserState = ELaserState.FADE_OUT;
        }

        _LineRenderer.material.mainTextureOffset = new Vector2(m_fCurrOffsetX, 0);
    }

    void UpdateFadeOut()
    {
        m_fCurrOffsetX += _OffsetSpeedX * Time.deltaTime;
        m_fTimer -= LogicManager.deltaTime;
        if (m_fTimer <= 0)
        {
            m_fTimer = 0;
            m_eLaserState = ELaserState.NOT_ACTIVE;
            // The achievement reports how many distinct monsters this laser hit before it is
            // destroyed.
            JDAchievements.instance.EvBulletRedHit(m_vHitObjList.Count);
            EvDestroy();
        }

        m_fCurrLaserWidth = (m_fTimer / m_fStateTime) * _LaserWidth;
        _LineRenderer.SetWidth(m_fCurrLaserWidth, m_fCurrLaserWidth);

        UpdateFrame();
		// The vertical offset selects the animation row: with 4 frames, frame 2 gives 0.5.
		_LineRenderer.material.mainTextureOffset = new Vector2(m_fCurrOffsetX, (1.0f / _NumFrames) * m_nCurrentFrame);
    }


    #endregion
    void UpdateFrame()
    {
        m_fFrameTimer += LogicManager.deltaTime;

        if (m_fFrameTimer >= _FrameSpeed)
        {
            m_nCurrentFrame++;
            m_fFrameTimer = 0;

            if (m_nCurrentFrame >= _NumFrames)
                m_nCurrentFrame = 0;
        }
    }
  #endregion

    #region InitBullet

    // --------------------------------------------------------------------------------
    // Inicjalizuje pocisk
    // --------------------------------------------------------------------------------
    public override float InitBullet(TowerWeapon weapon, Monster monster, Tower tower)
    {
        return InitBullet(weapon, monster.Position, tower);
    }

    // --------------------------------------------------------------------------------
    // Inicjalizuje pocisk
    // -------------------------------------------------------------------------------
    public override float InitBullet(TowerWeapon weapon, Vector3 target, Tower tower)
    {
        m_COParentTower = tower;
        m_fBulletPower = weapon.WeaponMaxPower;

        // czas aktywnosci
        m_fBulletActiveTime = weapon.BulletActiveTime;
        // czas trwania stanu
        m_fStateTime = m_fBulletActiveTime / 3f;

        m_vDestPos = target;

        m_vStartPos = tower.transform.position + weapon.ShootOffset;

        // aktualna szerokosc laseru
        m_fCurrLaserWidth = 0f;
        
        _LineRenderer.SetPosition(0, m_vStartPos);
        _LineRenderer.SetPosition(1, m_vDestPos);
        _LineRenderer.SetWidth(m_fCurrLaserWidth, m_fCurrLaserWidth);

        // The cast assumes the firing tower is a TowerTwin and reads its collider offset.
        Vector3 tmpVec = (tower as TowerTwin)._OffsetCollider;
        
        m_vCollStartPos = m_vStartPos + tmpVec;

        float distance = (m_vDestPos - m_vStartPos).magnitude;

        Vector2 vtmp = _LineRenderer.material.GetTextureScale("_MainTex");
        // The texture repeats in proportion to length, so at 2 repeats per unit a 5-unit beam
        // tiles 10 times.
        vtmp.x = _TailPerWorldUnit * distance;
        _LineRenderer.material.SetTextureScale("_MainTex", vtmp);
        


        return distance;
    }

    #endregion


    public void HitMonsters()
    {
        if (m_fBulletActiveTime > 0)
        {
            MonsterManager.instance.GetMonstersRayCollision(ref m_vColliders, m_vCollStartPos, m_vDestPos);

            // W PĘTLI SPRAWDZAM MONSTERY TRAFIONE LASEREM
            for (int i = 0; i < m_vColliders.Count; i++)
            {
                // Monsters of type MONSTER_NORMAL are skipped by this laser.
                if( m_vColliders[i].m_COObj.MonsterType != Monster.EMonsterType.MONSTER_NORMAL)
                {
                    // A monster already in the list takes damage only; first-time handling runs
                    // once per monster.
                    if (m_vHitObjList.Contains(m_vColliders[i].m_COObj))
                    {
                        OnHitExploding(m_vColliders[i].m_COObj, false);
                    }
                    else
                    {
                        m_vHitObjList.Add(m_vColliders[i].m_COObj);
                        // The laser hit effect is triggered only when the tower accepted the
                        // target.
                        if(OnHitExploding(m_vColliders[i].m_COObj, true))
                        {
                            // mowi do obiektu ze zostal trafiony laserem zeby bylo podpiete FXa
                            m_vColliders[i].m_COObj.EvHitByLaser();
                        }
                    }
                }
              
            }

            m_vColliders.Clear();
        }

    }

    // Metoda wykonywana podczas trafienia w cel
    public  bool OnHitExploding(Monster monster, bool bHitFirstTime)
    {
        // sprawdza czy wieza moze atakowac obiekt element DBA
        if (COParentTower.CheckTarget(monster))
        {
            HitMonster(monster, bHitFirstTime);
            return true;
        }
        return false;
    }

    void OnDrawGizmos()
    {
    }
}
