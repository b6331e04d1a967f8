/*
 * Drives a tower model's clips as a small state machine of shooting, idle, sleeping and upgrading,
 * each backed by a list of clips played one after another. TowerAnimation builds the four lists in
 * Awake from the Animation component's clips. It then expects UpdateLogic to be called once per
 * logic tick, while the on* methods switch state and restart the matching list.
 * CIdleSequenceDataTower advances clip time by hand from LogicManager.deltaTime and reports when
 * its list has run out, which the state handlers use to return to idle or loop. Towers with an eye
 * child also get a blinking lid and a wandering eye while idle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step in a sequence: an index into TowerAnimation.m_strAnimName, and the rate at which that
/// clip's time is advanced per second of logic time.
/// </summary>
public class CAnimData
{
    public int m_nAnimIndex;
    public float m_fAnimSpeed;

    public CAnimData(int nAnimState, float fAnimSpeed)
    {
        m_nAnimIndex = nAnimState;
        m_fAnimSpeed = fAnimSpeed;
    }
}


/// <summary>
/// Plays a list of CAnimData entries in order on one GameObject's Animation component, resolving
/// each index through the owning TowerAnimation's clip name list. The list must hold at least one
/// entry before StartSequance or UpdateSequance is called, since both index it at m_nCurrentAnim.
/// </summary>
public class CIdleSequenceDataTower
{
    /// <summary>
    /// Position in m_vAnimSequance of the entry now playing; wraps to 0 after the last entry.
    /// </summary>
    private int m_nCurrentAnim;
    private List<CAnimData> m_vAnimSequance = new List<CAnimData>();
    private GameObject m_GOAnim;
    private TowerAnimation m_COAnim;
    public CIdleSequenceDataTower(GameObject go, TowerAnimation co)
    {
        m_GOAnim = go;
        m_COAnim = co;
    }

    public void AddAnim(CAnimData animData)
    {
        m_vAnimSequance.Add(animData);
    }

    public void StartSequance()
    {
        m_nCurrentAnim = 0;
        InitAnim(m_nCurrentAnim);
    }

    /// <summary>
    /// Rewinds the entry's clip and cross-fades to it. For a positive speed the clip's own playback
    /// speed is set to 0, so Unity does not move it and only UpdateSequance advances its time; for
    /// a speed of 0 or less the clip's speed is left unchanged.
    /// </summary>
    private void InitAnim(int nIndex)
    {
        m_GOAnim.animation.Rewind(m_COAnim.m_strAnimName[m_vAnimSequance[nIndex].m_nAnimIndex]);
        if (m_vAnimSequance[nIndex].m_fAnimSpeed > 0)
        {
            m_GOAnim.animation[m_COAnim.m_strAnimName[m_vAnimSequance[nIndex].m_nAnimIndex]].speed = 0;
        }
        m_GOAnim.animation.CrossFade(m_COAnim.m_strAnimName[m_vAnimSequance[nIndex].m_nAnimIndex]);
    }

    /// <summary>
    /// Adds deltaTime × speed to the current clip's time; e.g. speed 2 on a 0.5 s clip reaches
    /// normalizedTime 1 after 0.25 s of logic time. At the end it starts the next entry, or after
    /// the last one resets the index to 0 and returns true without restarting any clip, so the
    /// caller decides whether to call StartSequance again.
    /// </summary>
    public bool UpdateSequance()
    {
        m_GOAnim.animation[m_COAnim.m_strAnimName[m_vAnimSequance[m_nCurrentAnim].m_nAnimIndex]].time += LogicManager.deltaTime * m_vAnimSequance[m_nCurrentAnim].m_fAnimSpeed;
        if (m_GOAnim.animation[m_COAnim.m_strAnimName[m_vAnimSequance[m_nCurrentAnim].m_nAnimIndex]].normalizedTime >= 1.0f)
        {
            m_nCurrentAnim++;
            if (m_nCurrentAnim >= m_vAnimSequance.Count)
            {
                m_nCurrentAnim = 0;
                return true;
            }
            InitAnim(m_nCurrentAnim);
        }
        return false;
    }

    /// <summary>
    /// Empties the list; StartSequance and UpdateSequance must not be called again until entries
    /// are added.
    /// </summary>
    public void Clean()
    {
        m_vAnimSequance.Clear();
    }

    /// <summary>
    /// Only resets the index; unlike StartSequance it neither rewinds nor cross-fades the clip.
    /// </summary>
    public void Restart()
    {
        m_nCurrentAnim = 0;
    }
}


[AddComponentMenu("Scripts/Animation/TowerAnimation")]
public class TowerAnimation : MonoBehaviour
{
    #region Types
    /// <summary>
    /// STATE_NOT_ACTIVE is the enum's default value, so onIdle's state check passes on its first
    /// call from Awake.
    /// </summary>
    enum EAnimationState
    {
        STATE_NOT_ACTIVE,
        STATE_SHOOT,
        STATE_IDLE,
        STATE_SLEEP,
        STATE_UPGRADE
    };
    #endregion

    #region Static variables
    /// <summary>
    /// Range in seconds for the random wait between idle clip plays.
    /// </summary>
    private const float MIN_WAIT_IDLE_ANIM = 1f;
    private const float MAX_WAIT_IDLE_ANIM = 2f;

    /// <summary>
    /// Range in seconds for how long the lid stays hidden between blinks; TIME_IDLE_LID_CLOSED is
    /// how long it is then shown.
    /// </summary>
    private const float MIN_WAIT_IDLE_LID = 1;
    private const float MAX_WAIT_IDLE_LID = 2;
    private const float TIME_IDLE_LID_CLOSED = 0.1f;
    /// <summary>
    /// Seconds between eye steps, and the length of the eye's offset in local units.
    /// </summary>
    private const float TIME_IDLE_EYE_MOVE = 1.0f;
    private const float IDLE_EYE_MOVE_DIST = 0.02f;
    #endregion

    #region Private variables
    EAnimationState m_eAnimationState;
    /// <summary>
    /// State held before an upgrade started, used to choose sleep or idle once the upgrade sequence
    /// ends.
    /// </summary>
    EAnimationState m_ePrevState;
    Vector3 m_vEyeMoveDir = new Vector3(1.0f, 0.0f, 0.0f);
    GameObject m_GOLid;
    MeshRenderer m_GOLidRenderer;
    float m_fIdleAnimTimer;
    float m_fIdleLidTimer;
    Vector3 m_vEyeBasePos;
    float m_fEyeMoveTimer;
    bool m_bEyeMoveOut = true;
    Transform m_COEyeTransform;
    bool m_bHasEye = false;
    CIdleSequenceDataTower AnimsShooting; 
    CIdleSequenceDataTower AnimsIdle;
    CIdleSequenceDataTower AnimsSleeping;
    CIdleSequenceDataTower AnimsUpgrade;
    #endregion

    #region Public variables
    /// <summary>
    /// Names of the Animation component's clips in enumeration order, filled in Awake; every
    /// CAnimData index refers to a position in this list.
    /// </summary>
    public List<String> m_strAnimName = new List<String>();
    public Tower.FiringBar[] _FiringBar;
    #endregion

    #region Getters & Setters
    public Transform COEyeTransform
    {
        get 
        {
            return m_COEyeTransform;
        }
    }

    /// <summary>
    /// The lid renderer's enabled flag; reads false and ignores writes when the tower has no lid
    /// renderer.
    /// </summary>
    public bool LidVisible
    {
        get
        {
            if (m_GOLidRenderer)
            {
                return m_GOLidRenderer.enabled;
            }
            return false;
        }
        set
        {
            if (m_GOLidRenderer)
            {
                m_GOLidRenderer.enabled = value;
            }
        }
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Default sequences: shooting plays clip 0 once, idle clip 1 once, sleeping clip 2 a hundred
    /// times at one speed drawn once between 0.7 and 1.3, and upgrade clip 1 twice at double speed.
    /// </summary>
    private void InitAnimations()
    {
        AddAnimToSequance(AnimsShooting, 0, 1.0f, 1);

        AddAnimToSequance(AnimsIdle, 1, 1.0f, 1);

        AddAnimToSequance(AnimsSleeping, 2, UnityEngine.Random.Range(0.7f, 1.3f), 100);

        AddAnimToSequance(AnimsUpgrade, 1, 2.0f, 2);
    }

    // Use this for initialization
    void Awake()
    {
        // Eye and lid are looked up together: the lid path is assumed present whenever the eye is
        // found, and m_bHasEye guards every later use of either.
        Transform coTransform = transform.FindChild("joint1/joint2/Eye");
        if (coTransform != null)
        {
            m_bHasEye = true;
            m_COEyeTransform = coTransform;
            m_vEyeBasePos = m_COEyeTransform.localPosition;
            // Random horizontal direction: a 0.02-long forward offset rotated about the Y axis.
            m_vEyeMoveDir = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * new Vector3(0, 0, IDLE_EYE_MOVE_DIST);
            m_GOLid = transform.FindChild("joint1/joint2/Lid").gameObject;
            m_GOLidRenderer = m_GOLid.GetComponent<MeshRenderer>();
        }

        AnimsShooting = new CIdleSequenceDataTower(gameObject, this);
        AnimsIdle = new CIdleSequenceDataTower(gameObject, this);
        AnimsSleeping = new CIdleSequenceDataTower(gameObject, this);
        AnimsUpgrade = new CIdleSequenceDataTower(gameObject, this);
        // ClampForever holds each clip at its end instead of wrapping, so normalizedTime can reach
        // and stay at or above 1, which is what UpdateSequance waits for.
        foreach (AnimationState coState in animation)
        {
            coState.wrapMode = WrapMode.ClampForever;
            m_strAnimName.Add(coState.name);
        }

        InitAnimations();
        // The idle sequence is not started here; UpdateIdle starts it once the first wait runs
        // out.
        onIdle();
    }

    /// <summary>
    /// Must be called once per logic tick by other code; this class has no Update of its own.
    /// </summary>
    public void UpdateLogic()
    {
        switch (m_eAnimationState)
        {
            case EAnimationState.STATE_SHOOT:
                UpdateShoot();
                break;
            case EAnimationState.STATE_IDLE:
                UpdateIdle();
                break;
            case EAnimationState.STATE_SLEEP:
                UpdateSleep();
                break;
             case EAnimationState.STATE_UPGRADE:
                UpdateUpgrade();
                break;
             case EAnimationState.STATE_NOT_ACTIVE:
                 break;
        }
    }

    /// <summary>
    /// Restarts the shooting sequence even while already shooting, and hides the lid; UpdateShoot
    /// returns to idle when the sequence ends.
    /// </summary>
    public void onShoot()
    {
        m_eAnimationState = EAnimationState.STATE_SHOOT;
        AnimsShooting.StartSequance();
        if (m_bHasEye)
        {
            m_GOLidRenderer.enabled = false;
        }
    }

    private void UpdateShoot()
    {
        if (AnimsShooting.UpdateSequance())
        {
            onIdle();
        }
    }

    public Boolean isShooting()
    {
        if (m_eAnimationState == EAnimationState.STATE_SHOOT)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ignored while already upgrading, so m_ePrevState keeps the state from before the first call.
    /// </summary>
    public void onUpgrade()
    {
        if (m_eAnimationState != EAnimationState.STATE_UPGRADE)
        {
            m_ePrevState = m_eAnimationState;
            m_eAnimationState = EAnimationState.STATE_UPGRADE;
            AnimsUpgrade.StartSequance();
            if (m_bHasEye)
            {
                m_GOLidRenderer.enabled = false;
            }
        }
    }

    private void UpdateUpgrade()
    {
        if (AnimsUpgrade.UpdateSequance())
        {
            // Only a prior sleep is resumed; a prior shoot or idle both lead to idle.
            if(m_ePrevState == EAnimationState.STATE_SLEEP)
            {
                onSleep();
            }
            else
            {
                onIdle();
            }
        }
    }

    public Boolean isUpgrading()
    {
        if (m_eAnimationState == EAnimationState.STATE_UPGRADE)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the lid for the whole sleep; the sleep sequence loops until another on* call changes
    /// state.
    /// </summary>
    public void onSleep()
    {
        if (m_eAnimationState != EAnimationState.STATE_SLEEP)
        { 
            m_eAnimationState = EAnimationState.STATE_SLEEP;
            AnimsSleeping.StartSequance();
            if (m_bHasEye)
            {
                m_GOLidRenderer.enabled = true;
            }
        }
    }

    /// <summary>
    /// After the hundred repeats, the sequence restarts from its first entry.
    /// </summary>
    private void UpdateSleep()
    {
        if (AnimsSleeping.UpdateSequance())
        {
            AnimsSleeping.StartSequance();
        }
    }

    public Boolean isSleeping()
    {
        if (m_eAnimationState == EAnimationState.STATE_SLEEP)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Resets the blink and eye timers only on entering idle. With m_bEyeMoveOut false, the first
    /// eye step one second later returns the eye to its base position and picks a new direction.
    /// </summary>
    public void onIdle()
    {
        if (m_eAnimationState != EAnimationState.STATE_IDLE)
        {
            if (m_bHasEye)
            {
                m_GOLidRenderer.enabled = false;
                m_fIdleLidTimer = UnityEngine.Random.Range(MIN_WAIT_IDLE_LID, MAX_WAIT_IDLE_LID);
                m_fEyeMoveTimer = 0.0f;
                m_bEyeMoveOut = false;
            }
            m_eAnimationState = EAnimationState.STATE_IDLE;
            m_fIdleAnimTimer = UnityEngine.Random.Range(MIN_WAIT_IDLE_ANIM, MAX_WAIT_IDLE_ANIM);
        }
    }

    /// <summary>
    /// With its single default entry, the idle sequence returns true on every tick after its clip
    /// ends until StartSequance rewinds it, so the wait timer and the blink timer below count down
    /// only in the gap between idle plays.
    /// </summary>
    private void UpdateIdle()
    {
        if (AnimsIdle.UpdateSequance())
        {
            m_fIdleAnimTimer -= LogicManager.deltaTime;
            if (m_fIdleAnimTimer <= 0)
            {
                AnimsIdle.StartSequance();
                m_fIdleAnimTimer = UnityEngine.Random.Range(MIN_WAIT_IDLE_ANIM, MAX_WAIT_IDLE_ANIM);
                // A new idle play hides the lid if a blink was showing it, and starts a fresh
                // hidden wait.
                if ( m_bHasEye && m_GOLidRenderer.enabled)
                {
                    m_GOLidRenderer.enabled = false;
                    m_fIdleLidTimer = UnityEngine.Random.Range(MIN_WAIT_IDLE_LID, MAX_WAIT_IDLE_LID);
                }
            }
            if (m_bHasEye)
            {
                m_fIdleLidTimer -= LogicManager.deltaTime;
                if (m_fIdleLidTimer <= 0)
                {
                    // Alternates the lid: shown for TIME_IDLE_LID_CLOSED (0.1 s) after a hidden
                    // wait of 1 to 2 s. E.g. with 1.4 s drawn, the lid appears 1.4 s of gap time
                    // later and hides again 0.1 s after that.
                    if (m_GOLidRenderer.enabled)
                    {
                        m_fIdleLidTimer = UnityEngine.Random.Range(MIN_WAIT_IDLE_LID, MAX_WAIT_IDLE_LID);
                    }
                    else
                    {
                        m_fIdleLidTimer = TIME_IDLE_LID_CLOSED;
                    }

                    m_GOLidRenderer.enabled = !m_GOLidRenderer.enabled;
                }
            }
        }

        // The eye moves on every idle tick whatever the sequence does: each second it toggles
        // between the base position and base plus the current direction.
        if (m_bHasEye)
        {
            m_fEyeMoveTimer += LogicManager.deltaTime;
            if (m_fEyeMoveTimer >= TIME_IDLE_EYE_MOVE)
            {
                if (m_bEyeMoveOut)
                {
                    m_COEyeTransform.localPosition = m_vEyeBasePos + m_vEyeMoveDir;
                }
                else
                {
                    m_COEyeTransform.localPosition = m_vEyeBasePos;
                    m_vEyeMoveDir = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * new Vector3(0, 0, IDLE_EYE_MOVE_DIST);
                }
                m_bEyeMoveOut = !m_bEyeMoveOut;
                m_fEyeMoveTimer = 0.0f;
            }
        }
    }

    /// <summary>
    /// Appends nNumAnim copies of one entry, so all copies share one speed. An index at or beyond
    /// the clip count adds nothing and logs an error with the object name, the index and the clip
    /// count.
    /// </summary>
    void AddAnimToSequance(CIdleSequenceDataTower animSequance, int animIndex, float speed, int nNumAnim)
    {
        if (animation.GetClipCount() > animIndex)
        {
            for(int i = 0; i < nNumAnim; ++i)
            {
                animSequance.AddAnim(new CAnimData(animIndex, speed));
            }
        }
        else
        {
            Debug.LogError(gameObject.name + " - numer animacji przekroczyl index. Wybrano animacje nr " + animIndex + " ,a jest animacji " + animation.GetClipCount());
        }
    }
    #endregion

    #region Fuctions for editor
    /// <summary>
    /// Appends to the shooting sequence after the defaults set in Awake; the other AddAnimTo
    /// methods do the same for their own sequences.
    /// </summary>
    public void AddAnimToShoot(int animIndex, float speed, int nNumAnim)
    { 
        AddAnimToSequance(AnimsShooting, animIndex,speed, nNumAnim);
    }

    public void AddAnimToIdle(int animIndex, float speed, int nNumAnim)
    { 
        AddAnimToSequance(AnimsIdle , animIndex, speed, nNumAnim);
    }

    public void AddAnimToSleep(int animIndex, float speed, int nNumAnim)
    {
        AddAnimToSequance(AnimsSleeping, animIndex, speed, nNumAnim);
    }

    public void AddAnimToUpgrade(int animIndex, float speed, int nNumAnim)
    {
        AddAnimToSequance(AnimsUpgrade, animIndex, speed, nNumAnim);
    }
    #endregion
}
