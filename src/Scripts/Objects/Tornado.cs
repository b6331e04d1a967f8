/*
 * Runs a tornado power-up that grows in, drifts over the level steered by device tilt while
 * hitting monsters within a radius, and then shrinks and removes itself. It advances on
 * LogicManager's logic tick instead of Update, subscribing in Start and unsubscribing in
 * OnDestroy. It advances only in normal play, or while shrinking during the tutorial. At the end
 * it tells PowerUpManager the tornado power is over and then destroys its GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Power Up's/Tornado Object")]
public class Tornado : MonoBehaviour
{
    /// <summary>
    /// States run SCALE_UP, ACTIVE, SCALE_DOWN in that order; SCALE_UP is the default value and so
    /// the starting state.
    /// </summary>
    private enum EState
    {
        SCALE_UP,
        ACTIVE,
        SCALE_DOWN
    }

    /// <summary>
    /// Counted down in place during ACTIVE, so the field holds the remaining time.
    /// </summary>
    public float        _ActiveTime             = 10.0f;
    public float        _AccelerometrSpeed      = 1.5f;
    public float        _BSRadius               = 0.5f;
    /// <summary>
    /// Duration in seconds of both growing and shrinking.
    /// </summary>
    public float        _TimeScaleUpDown        = 0.2f;
    
    private EState                                      m_eState;
    private Vector3                                     m_vBasicScale;
    private float                                       m_fTimer;
    private Transform                                   m_COTransform;

    private Vector3                                     m_vDeltaAccelerometr;
    private Quaternion                                  m_vFixRotation          = new Quaternion();

    /// <summary>
    /// Initial target offset from the spawn point.
    /// </summary>
    public Vector3                                      _OffsetFromPool         = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3                                     m_vDestPos              = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3                                     m_vPostion              = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3                                     m_vLeftTopLevelBound    = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3                                     m_vRightBottomLevelBound= new Vector3(0.0f, 0.0f, 0.0f);

    private iPhoneScreenOrientation                     m_eCurrorientation;

    private List<MonsterManager.CMonsterDistPair>       m_vMonstersInCloud      = new List<MonsterManager.CMonsterDistPair>();

    // Use this for initialization
    void Start()
    {
        // The target starts at the spawn position plus the offset. Tilt then moves only the
        // target, and the tornado eases toward it.
        m_vDestPos              = this.transform.position + _OffsetFromPool;
        m_vLeftTopLevelBound    = Level.instance.LeftTopScreenBound;
        m_vRightBottomLevelBound= Level.instance.RightBottomScreenBound;

        // SCALE UP VARIABLE
        m_COTransform           = this.transform;
        m_vBasicScale           = m_COTransform.localScale;
        // Starts at zero scale; the prefab's scale is the full size reached at the end of
        // SCALE_UP.
        m_COTransform.localScale= Vector3.zero;
        // ACCELERATION VARIABLE
        m_eCurrorientation      = iPhoneSettings.screenOrientation;
        // Tilt is measured relative to the device attitude captured here, and that attitude is
        // captured again when the screen orientation changes.
        m_vFixRotation          = HelperClass.CalibrateAccelerometer();

        // ADD FUNCTION TO TIMER
        LogicManager.EventLogicUpdate += new LogicManager.delegateVoid(LogicUpdate);
    }
    void OnDestroy()
    {
        // A new delegate for the same method and target compares equal, so this removes the one
        // added in Start.
        LogicManager.EventLogicUpdate -= new LogicManager.delegateVoid(LogicUpdate);
    }

    private void LogicUpdate()
    {
        if( Level.instance.StageState == Level.EGameState.MODE_NORMAL )
        {
            switch( m_eState )
            {
                case EState.SCALE_UP:   UpdateScaleUp();   break;
                case EState.ACTIVE:     UpdateActive();    break;
                case EState.SCALE_DOWN: UpdateScaleDown(); break;
            }
        }
        else if( Level.instance.StageState == Level.EGameState.TUTORIAL && m_eState == EState.SCALE_DOWN )
        {
            UpdateScaleDown();
        }
    }

    private void UpdateScaleUp()
    {
        m_fTimer += LogicManager.deltaTime;
        if( m_fTimer >= _TimeScaleUpDown )
        {
            m_fTimer = _TimeScaleUpDown;
            m_eState = EState.ACTIVE;
        }

        // Scale grows linearly with time. For example, with 0.2 s, the scale is half the basic
        // scale after 0.1 s.
        m_COTransform.localScale = m_vBasicScale * ( m_fTimer/_TimeScaleUpDown );
    }
    private void UpdateActive()
    {
        _ActiveTime -= LogicManager.deltaTime;
        if( _ActiveTime > 0.0f )
        {
            UpdateAccelerometr();

            m_vPostion = this.transform.position;
            // Each tick closes 10% of the remaining gap to the target in x and z, while the height
            // stays fixed at 2.
            m_vPostion.x = Mathf.Lerp( m_vPostion.x, m_vDestPos.x, 0.1f );
            m_vPostion.z = Mathf.Lerp( m_vPostion.z, m_vDestPos.z, 0.1f );
            m_vPostion.y = 2.0f;
            m_COTransform.position = m_vPostion;

            UpdateMonstersInCloud();
        }
        else
        {
            // The shrink starts from the full timer, so it takes _TimeScaleUpDown.
            m_fTimer = _TimeScaleUpDown;
            m_eState = EState.SCALE_DOWN;
        }
    }

    private void UpdateScaleDown()
    {
        m_fTimer -= LogicManager.deltaTime;
        if( m_fTimer <= 0.0f )
        {
            m_fTimer = _TimeScaleUpDown;
            TSingleton<PowerUpManager>.singleton.EndPowerPowerTornado();
            Destroy( this.gameObject );
        }
        else
        {
            m_COTransform.localScale = m_vBasicScale * ( m_fTimer/_TimeScaleUpDown );
        }
    }

    private void UpdateAccelerometr()
    {
        // ACCELERATIOMRT
        if( m_eCurrorientation != iPhoneSettings.screenOrientation )
        {
            m_eCurrorientation = iPhoneSettings.screenOrientation;
            m_vFixRotation = HelperClass.CalibrateAccelerometer();
        }

        // Maps tilt onto the ground plane according to orientation. In LandscapeLeft, z takes x
        // and x takes -y. In LandscapeRight the signs flip. Otherwise z takes y and x stays as it
        // is.
        m_vDeltaAccelerometr = HelperClass.FixAcceleration( Input.acceleration, ref m_vFixRotation );
        if( iPhoneSettings.screenOrientation == iPhoneScreenOrientation.LandscapeLeft )
        {
            m_vDeltaAccelerometr.z = m_vDeltaAccelerometr.x;
            m_vDeltaAccelerometr.x = -m_vDeltaAccelerometr.y;
        }
        else if( iPhoneSettings.screenOrientation == iPhoneScreenOrientation.LandscapeRight )
        {
            m_vDeltaAccelerometr.z = -m_vDeltaAccelerometr.x;
            m_vDeltaAccelerometr.x =  m_vDeltaAccelerometr.y;
        }
        else
        {
            m_vDeltaAccelerometr.z = m_vDeltaAccelerometr.y;
        }
        // The target moves at _AccelerometrSpeed per unit of tilt per second and is then clamped
        // to the screen bounds. The top-left bound has the larger z, which is why the z clamp
        // takes the bounds in reverse order.
        m_vDestPos += ( m_vDeltaAccelerometr * ( _AccelerometrSpeed * LogicManager.deltaTime ) );
        m_vDestPos.x = Mathf.Clamp( m_vDestPos.x, m_vLeftTopLevelBound.x, m_vRightBottomLevelBound.x ); 
        m_vDestPos.z = Mathf.Clamp( m_vDestPos.z, m_vRightBottomLevelBound.z, m_vLeftTopLevelBound.z ); 
        // END ACCELERATION
    }

    public void Stop()
    {
        // The timer is not reset, so the shrink starts from its current value: full when called
        // during ACTIVE, or partway when called while still growing.
        m_eState = EState.SCALE_DOWN;
    }

    void OnDrawGizmos()
    {
        // Drawn at the last position written in UpdateActive.
        Gizmos.DrawWireSphere( m_vPostion, _BSRadius );
    }
    private void UpdateMonstersInCloud()
    {
        // MonsterManager fills this list, and the same list is reused every tick and emptied after
        // the hits.
        MonsterManager.instance.GetMonstersInRange( ref m_vMonstersInCloud, m_vPostion, _BSRadius );
        if( m_vMonstersInCloud.Count > 0 )
        {
            Monster CORef;
            for (int i = 0; i < m_vMonstersInCloud.Count; i++)
            {
                CORef = m_vMonstersInCloud[i].m_COObj;
                // Achievements count only hits for which EvHitByTornado returns true, and none
                // during bonus stages.
                if (CORef.EvHitByTornado(m_vPostion) && !Level.instance.IsBonusStage)
                {
                    JDAchievements.instance.EvTornadoKilledMonster();
                }
            }

            m_vMonstersInCloud.Clear();
        }
    }



    // EVENTS
    void EvMouseLBClick()
    {
    }
    // END
    
    #region Save/Load


    public void Save(string strCoinName)
    {
    }
    public void LoadCoin(string strCoinName)
    {
    }
    #endregion
}
