/*
 * Draws a straight laser beam from a tower with a LineRenderer and damages every monster the beam
 * crosses. InitBullet fixes the beam's end points once. After that, UpdateMoving runs a state
 * machine: the beam widens during FADE_IN, holds during ACTIVE, and plays texture frames during
 * FADE_OUT before destroying itself. All through these states the texture scrolls along u.
 * Separately, LogicLateUpdate calls HitMonsters, which tests the whole segment for monsters while
 * the active-time countdown, kept by UpdateMoving, is still positive. A shared list remembers
 * which monsters were already hit.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


/// <summary>
/// Class with basic tower's bullet with attack laser range as frames from animation
/// </summary>
[AddComponentMenu("Scripts/Tower/TowerBulletLaser")]
public class TowerBulletLaser : TowerBulletBase
{
    public float _OffsetSpeedX;
    public LineRenderer _LineRenderer;

    public float _LaserWidth = 1.0f;

    /// <summary>
    /// The beam always ends this far from its start along the flattened aim direction, however near
    /// or far the target is.
    /// </summary>
    public float _LaserRange = 5.0f;
    public int _NumFrames = 4;
    /// <summary>
    /// Used only in FADE_OUT: every _FrameSpeed seconds the texture's v offset moves on by
    /// 1/_NumFrames, so the whole fade-out lasts about _NumFrames * _FrameSpeed seconds.
    /// </summary>
    public float _FrameSpeed = 2.0f;
    
    private float m_fCurrLaserWidth = 1.0f;
    
    /// <summary>
    /// Counts down in UpdateMoving. HitMonsters deals damage only while this is positive, so
    /// fade-out frames that run past it are drawn without doing damage.
    /// </summary>
    private float m_fBulletActiveTime;

    private enum ELaserState
    {
        NOT_ACTIVE,
        FADE_IN,
        ACTIVE,
        FADE_OUT
    };

    private ELaserState m_eLaserState = ELaserState.FADE_IN;
    private float m_fTimer;
    private float m_fStateTime;
    private float m_fFrameTimer;
    private int m_nCurrentFrame;
    private float m_fCurrOffsetX;
    
    private List<MonsterManager.CMonsterDistPair> m_vColliders = new List<MonsterManager.CMonsterDistPair>();
    /// <summary>
    /// Monsters touched at least once. It separates first contact from repeated contact, and its
    /// count is reported when the beam is destroyed.
    /// </summary>
    private List<Monster> m_vHitObjList = new List<Monster>();


    public override void Awake()
    {
        base.Awake();
    }
    public override void  UpdateMoving()
    {
        m_fBulletActiveTime -= LogicManager.deltaTime;
        switch(m_eLaserState)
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
    public override void LogicLateUpdate()
    {
        if(Level.instance.StageState == Level.EGameState.MODE_NORMAL)
        {
            HitMonsters();
        }
    }
    
    private void UpdateFadeIn()
    {
        m_fCurrOffsetX +=_OffsetSpeedX*LogicManager.deltaTime;
         m_fTimer +=LogicManager.deltaTime;

        if(m_fTimer>=m_fStateTime)
        {
            m_fTimer = m_fStateTime;
            m_eLaserState = ELaserState.ACTIVE;
            
        }

        // The width grows linearly with the timer. For example, with m_fStateTime = 1 and timer =
        // 0.25, the width is 0.25 * _LaserWidth.
        m_fCurrLaserWidth = m_fTimer/m_fStateTime * _LaserWidth;

        _LineRenderer.SetWidth(m_fCurrLaserWidth, m_fCurrLaserWidth);
        _LineRenderer.material.mainTextureOffset = new Vector2(m_fCurrOffsetX, 0.0f);
    }
    private void UpdateActive()
    {
        m_fCurrOffsetX +=_OffsetSpeedX*LogicManager.deltaTime;
        m_fTimer-=LogicManager.deltaTime;

        // The timer starts this phase at m_fStateTime because FADE_IN clamps it there, so ACTIVE
        // lasts one state time and the timer is refilled for FADE_OUT.
        if(m_fTimer<=0.0f)
        {
            m_fTimer = m_fStateTime;
            m_eLaserState = ELaserState.FADE_OUT;
        }

        _LineRenderer.material.mainTextureOffset = new Vector2(m_fCurrOffsetX, 0.0f);
    }
    private void UpdateFadeOut()
    {
        m_fCurrOffsetX += _OffsetSpeedX*LogicManager.deltaTime;
        m_fFrameTimer+=LogicManager.deltaTime;

        // Frames advance on their own clock rather than on m_fStateTime. With _NumFrames = 4 and
        // _FrameSpeed = 2, the beam is destroyed after 8 seconds of fade-out.
        if(m_fFrameTimer >= _FrameSpeed)
        {
            m_nCurrentFrame++;
            m_fFrameTimer = 0.0f;
            
            if(m_nCurrentFrame>=_NumFrames)
            {
                m_nCurrentFrame = 0;
                m_eLaserState = ELaserState.NOT_ACTIVE;
                JDAchievements.instance.EvBulletBlueHit(m_vHitObjList.Count);
                EvDestroy();
            }
            // The offset is updated only when a frame changes. The four frames sit at v = 0, 0.25,
            // 0.5 and 0.75.
            _LineRenderer.material.mainTextureOffset = new Vector2(m_fCurrOffsetX, (1.0f/_NumFrames)*m_nCurrentFrame);
        }
    }

    public override float InitBullet(TowerWeapon weapon, Monster monster, Tower tower)
    {
        return InitBullet(weapon, monster.Position, tower);
    }
   
    public override float InitBullet(TowerWeapon weapon, Vector3 target, Tower tower)
    {
        
        m_COParentTower = tower;
        m_fBulletPower = weapon.WeaponMaxPower;
        m_fBulletActiveTime = weapon.BulletActiveTime;

        // The fade-in and active phases each take a third of the weapon's active time. For
        // example, 3 seconds gives 1 second per phase.
        m_fStateTime = m_fBulletActiveTime / 3;
        
        m_vStartPos = tower.transform.position + weapon.ShootOffset;
        target.y = m_vStartPos.y; // che do xz plane;
        // If the target has the same x and z as the start, the normalized vector is zero, so the
        // end equals the start and InitBullet returns 0. Otherwise it returns _LaserRange.
        m_vDestPos = m_vStartPos + ((target - m_vStartPos).normalized*(_LaserRange ));
       
       
        m_fCurrLaserWidth = 0.0f;
        _LineRenderer.SetPosition(0, m_vStartPos);
        _LineRenderer.SetPosition(1, m_vDestPos);
        _LineRenderer.SetWidth(m_fCurrLaserWidth, m_fCurrLaserWidth);
        
        return ((m_vDestPos - m_vStartPos).magnitude);
    }

    public void HitMonsters()
    {
        if(m_fBulletActiveTime > 0.0f)
        {
            MonsterManager.instance.GetMonstersRayCollision(ref m_vColliders, m_vStartPos, m_vDestPos);

            for(int i=0; i<m_vColliders.Count; i++)
            {
                // A monster already in the list is hit again with the repeat flag. Only a first
                // contact also triggers EvHitByLaser.
                if(m_vHitObjList.Contains(m_vColliders[i].m_COObj))
                {
                    OnHitExploding(m_vColliders[i].m_COObj, false);
                }
                else
                {
                    m_vHitObjList.Add(m_vColliders[i].m_COObj);
                    OnHitExploding(m_vColliders[i].m_COObj, true);
                    m_vColliders[i].m_COObj.EvHitByLaser();
                }
            }

            // The collider list is reused on every call, so it is emptied once the results are
            // consumed.
            m_vColliders.Clear();
        }
    }

    public void OnHitExploding(Monster monster, bool bHitFirstTime)
    {
        if (COParentTower.CheckTarget(monster))
        {
            HitMonster(monster, bHitFirstTime);
        }
    }
    
    void OnDrawGizmos()
    {
    }

}
