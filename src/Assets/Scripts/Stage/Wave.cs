/*
 * Runs one enemy wave as a state machine: a carrier object walks in along an enter spline, emits
 * monsters from a list of sub-waves at fixed intervals, then either releases a boss and hides, or
 * waits in a "happy" state before walking out along a leave spline. LogicUpdate is subscribed to
 * LogicManager.EventLogicUpdate in Start and moves the state forward on each logic tick. Outside
 * callers push it along through ActivateWave, StartMovingNow, StartEmittingNow, FinishLeavingNow
 * and the monster and game events. Awake must run before Start, because Awake puts the wave's own
 * inspector settings at index 0 of _ExtraWaves and Start then counts monsters across that array.
 * All runtime state lives in PrivateData so that Save and Load can store it under the game
 * object's name and rebuild the visuals from the saved state.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Stage/Wave")]
public class Wave : MonoBehaviour
{
    /// <summary>
    /// Used to divide the emit interval once in Awake and to multiply movement speed when a wave is
    /// hurried along.
    /// </summary>
    private const float SPEED_UP = 10f;

    public float WaitTimeToMove = 1f;
    public float TimeToReachPortal = 1f;
    public float TimeBtwEmitMonsters = 1f;
    public int NumMonstersToSpawn = 1;
    public GameObject MonstersPath;
    public GameObject MonstersToSpawn;
    /// <summary>
    /// Together with MonstersPath and NumMonstersToSpawn, this becomes sub-wave 0 in Awake.
    /// </summary>
    public bool _FoolMoney;
    public float     _MonsterExtraArmor;
    /// <summary>
    /// Shared out evenly over every monster in all sub-waves by InitNumMonsterInWaves.
    /// </summary>
    public int WaveDestroyMoney = 100;

    /// <summary>
    /// When set, each spawn moves to the next sub-wave that still has monsters, so sub-waves come
    /// out interleaved rather than one after another.
    /// </summary>
    public bool _SwitchEmitting;

    public GameObject WavePathEnter;
    public GameObject WavePathLeave; 
    public GameObject MonstersDaddy;
    /// <summary>
    /// After Awake, index 0 holds the settings from the single-wave fields above and the inspector
    /// entries follow it.
    /// </summary>
    public WaveData[] _ExtraWaves;

    public GameObject MonstersBoss;
    public float BossArmorScaleParam = 1f;
    /// <summary>
    /// Seconds the carrier stays happy after emitting, granted only if no monster was killed during
    /// emission.
    /// </summary>
    public float HappyTime = 2f;

    /// <summary>
    /// Extra enter paths; after each emission the carrier walks the next one and emits the next
    /// sub-wave there.
    /// </summary>
    public GameObject[] AddWaveEnterPath;
    /// <summary>
    /// Given to exactly one spawned monster, chosen by the random index in
    /// m_nNumMonsterHavePowerUp.
    /// </summary>
    public GameObject PowerUp;

    protected PrivateData m_PrivateData = new PrivateData();

    protected RNS m_PortalEnterSpline;
    protected RNS m_PortalLeaveSpline;
    /// <summary>
    /// Defaults kept so that Restart can undo any switch to an AddWaveEnterPath spline.
    /// </summary>
    protected RNS m_CODefaultMonsterSpline;
    protected RNS m_CODefaultEnterSpline;

    protected Component[] m_COMeshRenderer;
    protected Component[] m_SkinnedMeshRenderer;
    protected BigDaddyAnimation m_COBigDaddyAnim;
    protected Transform m_COTransform;
    protected BigDaddyData m_COBigDaddyData;

    protected bool m_bStartFinished;
    /// <summary>
    /// Walk animation time saved when a wave with no ordinary monsters arrives, so that the boss
    /// can continue the same walk cycle.
    /// </summary>
    protected float m_fAnimEnteringNormalized;
    protected float m_fAnimEnteringTime;

    public static event delegateEvWave EventWaveStartedEmiting;
    public static event delegateEvWave EventWaveEndedEmiting;
    public static event delegateEvWave EventForcedToEmitt;

    /// <summary>
    /// True in every state except WAVE_NOT_ACTIVE, including WAVE_LEFT and WAVE_END_GAME.
    /// </summary>
    public bool IsActive{ 
        get{ return m_PrivateData.m_ePortalState != eWaveState.WAVE_NOT_ACTIVE; }
    }

    public int TotalMonstersReachEnd{
        get{ return m_PrivateData.m_nNumMonstersReachEnd; }
    }

    public int TotalMonstersToSpawn{
        get{ return m_PrivateData.m_nTotalMonstersToSpawn; }
    }

    public int WaveID
    {
        get{ return m_PrivateData.m_nWaveID; }
        set{ m_PrivateData.m_nWaveID = value; }
    }

    public bool EnableWaitingBeforeEmitMonsters
    {
        get{ return m_PrivateData.m_bWaitToEmitMonsters; }
        set{ m_PrivateData.m_bWaitToEmitMonsters = value; }
    }

    public int NumActiveMonsters{
        get{ return m_PrivateData.m_nNumActiveMonsters; }
    }

    public bool StartFinished
    {
        get{ return m_bStartFinished; }
    }

    /// <summary>
    /// Both counters are reset by InitPortal, so before a wave enters this reports the values left
    /// by Restart or the last run.
    /// </summary>
    public bool AllMonstersAreKilled
    {
        get{ return m_PrivateData.m_nNumActiveMonsters == 0 && m_PrivateData.m_nNumMonstersReachEnd == 0; }
    }

    /// <summary>
    /// Share of monsters that did not reach the end; for example, 10 to spawn with 3 at the end
    /// gives 1 - 3/10 = 0.7. With nothing to spawn it is 1 if none reached the end, otherwise 0.
    /// </summary>
    public float PercentKilled
    {
        get
        {
            if (m_PrivateData.m_nTotalMonstersToSpawn > 0)
            {
                return  1f - ((float)m_PrivateData.m_nNumMonstersReachEnd / (float)m_PrivateData.m_nTotalMonstersToSpawn);
            }
            else if (m_PrivateData.m_nNumMonstersReachEnd == 0)
            {
                return 1f;
            }
            return 0f;

        }
    }

    /// <summary>
    /// Remaining walk time at the base speed; for example, spline position 0.25 with
    /// TimeToReachPortal 4 gives 4 * 0.75 = 3 seconds. Any speed-up from StartEmittingNow is not
    /// taken into account.
    /// </summary>
    public float EnteringTimeToReachEndPath
    {
        get
        {
            if (m_PrivateData.m_ePortalState == eWaveState.WAVE_ENTERING)
            {
                return TimeToReachPortal * (1f - m_PrivateData.m_fWaveSplinePos);
            }
            else return 0f;
        }
    }

    /// <summary>
    /// Builds the carrier, caches renderers and builds the sub-wave array; these must be done
    /// before Start and SetVisible run.
    /// </summary>
    private void Awake()
    {
        m_COTransform = base.transform;
        // For example, an inspector value of 1 second becomes 0.1 seconds between spawns.
        TimeBtwEmitMonsters /= SPEED_UP;

        if (MonstersDaddy)
        {
            // The carrier prefab is instanced as a child of the wave, so it moves with
            // m_COTransform and its renderers are picked up below.
            GameObject goDaddy = Instantiate(MonstersDaddy, m_COTransform.position, MonstersDaddy.transform.rotation) as GameObject;
            goDaddy.transform.parent = this.transform;
            m_COBigDaddyData = goDaddy.GetComponent<BigDaddyData>();
        }
        else
        {
            Debug.LogWarning("Wave nie ma big dadiego - " + m_COTransform.name);
        }

        m_COBigDaddyAnim = GetComponentInChildren<BigDaddyAnimation>();
        if (!m_COBigDaddyAnim)
        {
            Debug.LogError(gameObject.name + " - Big Daddy nie ma przydzielonego skryptu BigDaddyAnims");
        }

        // Renderers are cached here because SetVisible iterates these arrays; the wave then starts
        // hidden.
        m_COMeshRenderer = gameObject.GetComponentsInChildren(typeof(MeshRenderer));
        m_SkinnedMeshRenderer = gameObject.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
        SetVisible(false);

        // Puts the wave's own path, count, money flag and armor at the front, ahead of the
        // inspector sub-waves.
        List<WaveData> lstWaveData = new List<WaveData>(_ExtraWaves);
        WaveData coData = new WaveData(MonstersPath, NumMonstersToSpawn, _FoolMoney, _MonsterExtraArmor);
        lstWaveData.Insert(0, coData);
        _ExtraWaves = lstWaveData.ToArray();
    }

    /// <summary>
    /// Resolves the enter, leave and monster splines, falling back to Level defaults when a field
    /// is empty, then counts monsters and subscribes to logic ticks.
    /// </summary>
    public virtual void Start()
    {
        if (WavePathEnter)
        {
            m_PortalEnterSpline = WavePathEnter.GetComponent<RNS>();
        }
        else if (Level.instance.defaultWavePathIn)
        {
            m_PortalEnterSpline = Level.instance.defaultWavePathIn.GetComponent<RNS>();
        }
        else
        {
            Debug.LogError("Wave - " + this.name + "Nie ma przypisanej sciezki wejscia ani nie ma domyslnej sciezki wejscie w obiekcie Level");
        }

        // Remembered so that Restart can put the default enter path back after EvGoToNextEmitPoint
        // has swapped it.
        m_CODefaultEnterSpline = m_PortalEnterSpline;

        if (WavePathLeave)
        {
            m_PortalLeaveSpline = WavePathLeave.GetComponent<RNS>();
        }
        else if (Level.instance.defaultWavePathOut)
        {
            m_PortalLeaveSpline = Level.instance.defaultWavePathOut.GetComponent<RNS>();
        }
        else
        {
            Debug.LogError("Wave - " + this.name + "Nie ma przypisanej sciezki wyjscia ani nie ma domyslnej sciezki wyjscia w obiekcie Level");
        }

        if (MonstersPath)
        {
            m_CODefaultMonsterSpline = MonstersPath.GetComponent<RNS>();
        }
        else if (Level.instance.defaultMonstersPath)
        {
            m_CODefaultMonsterSpline = Level.instance.defaultMonstersPath.GetComponent<RNS>();
        }
        else
        {
            Debug.LogError("Wave - " + this.name + " nie ma przypisanej sciezki dla ");
        }

        // Initial spawn point; SpawnMonster later replaces it with the carrier's position at each
        // spawn.
        m_PrivateData.m_vStartPosSpline = m_CODefaultMonsterSpline.GetPosition(0);
        InitNumMonsterInWaves();

        if (!MonstersToSpawn)
        {
            Debug.LogError("Wave " + this.name + " Nie ma przypisanych potworkow");
        }

        m_COBigDaddyAnim.EnableAnimation(false);
        // Removed again in OnDestroy, so a destroyed wave stops receiving ticks.
        LogicManager.EventLogicUpdate += LogicUpdate;

        m_bStartFinished = true;
    }

    void OnDestroy()
    {
        LogicManager.EventLogicUpdate -= LogicUpdate;
    }

    /// <summary>
    /// Calls Init on every sub-wave with WaveManager's extra-monster factor, sums the results into
    /// the total, and derives the money per monster. For example, sub-waves of 4 and 2 with factor
    /// 0.5 give 6 + 3 = 9 monsters, and 100 money gives about 11.1 each.
    /// </summary>
    public virtual void InitNumMonsterInWaves()
    {
        m_PrivateData.m_nTotalMonstersToSpawn = 0;
        for (int i = 0; i < _ExtraWaves.Length; ++i)
        {
            _ExtraWaves[i].Init(m_CODefaultMonsterSpline, WaveManager.instance.ExtraMonstersInWave);
            m_PrivateData.m_nTotalMonstersToSpawn += _ExtraWaves[i].NumMonstersToSpawn;
        }

        m_PrivateData.m_nNumActiveMonsters = m_PrivateData.m_nTotalMonstersToSpawn;
        if (m_PrivateData.m_nTotalMonstersToSpawn > 0)
        {
            m_PrivateData.m_fMonsterDestroyMoney = (float)WaveDestroyMoney / (float)m_PrivateData.m_nTotalMonstersToSpawn;
        }
        else
        {
            // With no monsters, the whole amount is kept as the per-monster value.
            m_PrivateData.m_fMonsterDestroyMoney = (float)WaveDestroyMoney;
        }

        if (PowerUp)
        {
            // The int overload of Random.Range excludes the upper bound, so the index falls in 0
            // to total-1 and is compared with m_nTotalMonstersSpawned at each spawn.
            m_PrivateData.m_nNumMonsterHavePowerUp = Random.Range(0, m_PrivateData.m_nTotalMonstersToSpawn);
        }
    }

    /// <summary>
    /// Advances the wave only while the stage is in normal play or end-game; in any other stage
    /// state every wave stays where it is.
    /// </summary>
    void LogicUpdate()
    {
        if (Level.instance.StageState == Level.EGameState.MODE_NORMAL || Level.instance.StageState == Level.EGameState.END_GAME)
        {
            switch (m_PrivateData.m_ePortalState)
            {
                case eWaveState.WAVE_NOT_ACTIVE:
                    break;
                case eWaveState.WAVE_WAITING:
                    UpdateWaiting();
                    break;
                case eWaveState.WAVE_ENTERING:
                    UpdateEntering();
                    break;
                case eWaveState.WAVE_EMITING:
                    UpdateEmiting();
                    break;
                case eWaveState.WAVE_EMIT_HAPPY:
                    UpdateHappy();
                    break;
                case eWaveState.WAVE_LEAVING:
                    UpdateLeaving();
                    break; 
                case eWaveState.WAVE_LEFT:
                    break;
                case eWaveState.WAVE_END_GAME:
                    break;
            }
        }
    }

    /// <summary>
    /// Moves the normalized spline position forward by speed times delta time, so with
    /// TimeToReachPortal 2 it grows by 0.5 per second and arrives after 2 seconds. On arrival it
    /// clamps to 1, switches to emitting, and zeroes the timer so the first monster comes on the
    /// next emit tick.
    /// </summary>
    public virtual void UpdateEntering()
    {
        m_PrivateData.m_fWaveSplinePos += (m_PrivateData.m_fSpeed * LogicManager.deltaTime);
        if (m_PrivateData.m_fWaveSplinePos < 1)
        {
            m_COTransform.position = m_PortalEnterSpline.GetPosition(m_PrivateData.m_fWaveSplinePos);
        }
        else
        {
            SoundManager.instance.StopSound(m_COBigDaddyData._SfxStageWalk);
            SoundManager.instance.PlaySound(m_COBigDaddyData.SfxStageEnter);
            m_PrivateData.m_ePortalState = eWaveState.WAVE_EMITING;
            // Zero ordinary monsters means only a boss will come out, so the walk animation time
            // is saved for it.
            if (m_PrivateData.m_nTotalMonstersToSpawn == 0)
            {
                m_fAnimEnteringNormalized = m_COBigDaddyAnim.AnimWalkNormalizedTime;
            }
            m_COBigDaddyAnim.onEmitting();
            m_PrivateData.m_fWaveSplinePos = 1f;
            m_COTransform.position = m_PortalEnterSpline.GetPosition(1f);
            m_PrivateData.m_fTimer = 0f;
            if (EventWaveStartedEmiting != null) EventWaveStartedEmiting(this);
        }
        // Run after every move so the carrier's height is adjusted to its new position.
        HelperClass.instance.CalcPosY(m_COTransform);
    }

    /// <summary>
    /// Counts the happy time down and starts leaving when it runs out; EvNextWaveEntering and
    /// monster events can cut it short.
    /// </summary>
    void UpdateHappy()
    {
        m_PrivateData.m_fHappyTime -= LogicManager.deltaTime;
        if (m_PrivateData.m_fHappyTime <= 0)
        {
            m_PrivateData.m_fHappyTime = 0;
            EndHappyDaddy();
        }
    }

    /// <summary>
    /// While waiting is not enabled, spawns from the current sub-wave each time the timer runs out.
    /// The overshoot is carried over: with an interval of 0.1 and the timer at -0.03, the monster
    /// is advanced by 0.03 and the timer becomes 0.07. At most one monster is spawned per call.
    /// </summary>
    void UpdateEmiting()
    {
        if (m_PrivateData.m_bWaitToEmitMonsters == false)
        {
            if (_ExtraWaves[m_PrivateData.m_nCurrtentAddWave].NumMonstersToSpawn > 0)
            {
                m_PrivateData.m_fTimer -= LogicManager.deltaTime;
                if (m_PrivateData.m_fTimer <= 0f )
                {
                    SpawnMonster(false, Mathf.Abs(m_PrivateData.m_fTimer));
                    m_PrivateData.m_fTimer += TimeBtwEmitMonsters;

                    if (_SwitchEmitting)
                    {
                        SwitchEmitting();
                    }
                }
            }
            else
            {
                // The current sub-wave is empty, so this moves on to the next enter path, the next
                // sub-wave, a boss, or leaving.
                EvEndEmitingCurrentWave();
            }
        } 
    }

    /// <summary>
    /// Steps round-robin through the sub-waves, at most once around, to the next one with monsters
    /// left. For example, with counts [0,2,0] and current index 0 it stops at 1.
    /// </summary>
    void SwitchEmitting()
    {
        for (int i = 0; i < _ExtraWaves.Length; ++i)
        {
            m_PrivateData.m_nCurrtentAddWave++;
            if (m_PrivateData.m_nCurrtentAddWave >= _ExtraWaves.Length)
            {
                m_PrivateData.m_nCurrtentAddWave = 0;
            }

            if (_ExtraWaves[m_PrivateData.m_nCurrtentAddWave].NumMonstersToSpawn > 0)
            {
                break;
            }
        }

        // If every sub-wave is empty, pointing at the last index makes EvEndEmitingCurrentWave
        // skip InitNextWaveMonsters and go straight to the boss or to leaving.
        if (_ExtraWaves[m_PrivateData.m_nCurrtentAddWave].NumMonstersToSpawn == 0)
        {
            m_PrivateData.m_nCurrtentAddWave = _ExtraWaves.Length - 1;
        }
    }

    /// <summary>
    /// Same stepping as UpdateEntering but along the leave spline; at the end it sets WAVE_LEFT,
    /// stops the animation and hides the carrier.
    /// </summary>
    public virtual void UpdateLeaving()
    {
        m_PrivateData.m_fWaveSplinePos += (m_PrivateData.m_fSpeed * LogicManager.deltaTime);
        if (m_PrivateData.m_fWaveSplinePos < 1)
        {
            m_COTransform.position = m_PortalLeaveSpline.GetPosition(m_PrivateData.m_fWaveSplinePos);
        }
        else
        {
            m_PrivateData.m_fWaveSplinePos = 1f;
            SoundManager.instance.StopSound(m_COBigDaddyData._SfxStageWalk); 
            
            m_PrivateData.m_ePortalState = eWaveState.WAVE_LEFT;
            m_COBigDaddyAnim.onNotActive();
            m_COBigDaddyAnim.EnableAnimation(false);
            m_PrivateData.m_fTimer = 0f;
            SetVisible(false);
        }
        HelperClass.instance.CalcPosY(m_COTransform);
    }

    /// <summary>
    /// Counts down WaitTimeToMove, set by ActivateWave, and then starts the walk in.
    /// </summary>
    void UpdateWaiting()
    {
        m_PrivateData.m_fTimer -= LogicManager.deltaTime;
        if(m_PrivateData.m_fTimer <= 0f)
        {
            InitPortal();
        }
    }

    /// <summary>
    /// Starting point of a wave's run; it stays in WAVE_WAITING until the timer set here runs out.
    /// </summary>
    public void ActivateWave()
    {
        m_PrivateData.m_fTimer = WaitTimeToMove;
        m_PrivateData.m_ePortalState = eWaveState.WAVE_WAITING;       
    }

    /// <summary>
    /// Sets the wave back to WAVE_NOT_ACTIVE: refills every sub-wave from its base count, picks a
    /// new power-up index, clears counters and restores the default enter path. The active count
    /// stays 0 until InitPortal sets it to the total.
    /// </summary>
    public virtual void Restart()
    {
        m_PrivateData.m_bWaitToEmitMonsters = false;
        m_PrivateData.m_bMonsterChildKilled = false;
        for (int i = 0; i < _ExtraWaves.Length; ++i)
        {
            _ExtraWaves[i].Restart();
        }
        m_PrivateData.m_nCurrtentAddWave = 0;

        m_PrivateData.m_nTotalMonstersSpawned = 0;

        if (PowerUp)
        {
            m_PrivateData.m_nNumMonsterHavePowerUp = Random.Range(0, m_PrivateData.m_nTotalMonstersToSpawn);
        }

        m_PrivateData.m_nNumActiveMonsters = 0;
        m_PrivateData.m_nNumMonstersReachEnd = 0;
        m_PrivateData.m_fHappyTime = 0f;
        m_PrivateData.m_fTimer = 0f;
        m_PrivateData.m_fSpeed = 0f;
        m_PrivateData.m_nCurrEnterpath = -1;
        m_PrivateData.m_ePortalState = eWaveState.WAVE_NOT_ACTIVE;
        m_PrivateData.m_fWaveSplinePos = 0;
        m_PortalEnterSpline = m_CODefaultEnterSpline;
        m_COBigDaddyAnim.Restart();
        m_COBigDaddyAnim.EnableAnimation(false);

        SetVisible(false);
    }

    /// <summary>
    /// When the carrier is happy, EndHappyDaddy switches it to leaving, so the second check also
    /// passes in the same call and the leave speed is multiplied; for example, 0.5 becomes 5 per
    /// second.
    /// </summary>
    public void FinishLeavingNow()
    {
        if (m_PrivateData.m_ePortalState == eWaveState.WAVE_EMIT_HAPPY)
        {
            EndHappyDaddy();
        }

        if (m_PrivateData.m_ePortalState == eWaveState.WAVE_LEAVING)
        {
            m_PrivateData.m_fSpeed *= SPEED_UP;
        }

    }

    /// <summary>
    /// Zeroing the timer makes the next UpdateWaiting call InitPortal.
    /// </summary>
    public void StartMovingNow()
    {
        if (m_PrivateData.m_ePortalState == eWaveState.WAVE_WAITING)
        {
            m_PrivateData.m_fTimer = 0;
        }
    }

    /// <summary>
    /// From waiting, InitPortal runs at once and sets WAVE_ENTERING, so the second branch also runs
    /// in the same call, multiplying the enter speed and raising EventForcedToEmitt.
    /// </summary>
    public void StartEmittingNow()
    {
        if (m_PrivateData.m_ePortalState == eWaveState.WAVE_WAITING)
        {
            m_PrivateData.m_fTimer = 0;
            InitPortal();
        }

        if (m_PrivateData.m_ePortalState == eWaveState.WAVE_ENTERING)
        {
            m_PrivateData.m_fSpeed *= SPEED_UP;
            if (EventForcedToEmitt != null)
            {
                EventForcedToEmitt(this);
            }
        }
    }

    /// <summary>
    /// Places the carrier at the start of the current enter spline and sets the speed so the walk
    /// takes TimeToReachPortal seconds. It resets the active and reached-end counters, shows the
    /// carrier and switches to WAVE_ENTERING.
    /// </summary>
    public virtual void InitPortal()
    {
        if(TimeToReachPortal <= 0){
            Debug.LogError("Time to reach portal <= 0");
        }

        m_COTransform.position = m_PortalEnterSpline.GetPosition(0);
        // Speed is in normalized spline units per second; TimeToReachPortal 4 gives 0.25.
        m_PrivateData.m_fSpeed = (1f / TimeToReachPortal);
        m_PrivateData.m_fTimer = TimeToReachPortal;
        m_PrivateData.m_nNumActiveMonsters = m_PrivateData.m_nTotalMonstersToSpawn;
        m_PrivateData.m_nNumMonstersReachEnd = 0;
        SetVisible(true);
        m_PrivateData.m_ePortalState = eWaveState.WAVE_ENTERING;
        m_COBigDaddyAnim.EnableAnimation(true);
        m_COBigDaddyAnim.onEntering();
        GameStatus.instance.EvWaveStartedEntering(this);
        SoundManager.instance.PlaySound(m_COBigDaddyData._SfxStageWalk);
    }

    /// <summary>
    /// Does nothing in WAVE_END_GAME, so the end-game pose set by EvEndGame is kept. The leave
    /// spline position was already reset by InitLeavingPortal before the happy state began.
    /// </summary>
    void EndHappyDaddy()
    {
        if (m_PrivateData.m_ePortalState != eWaveState.WAVE_END_GAME)
        {
            SoundManager.instance.PlaySound(m_COBigDaddyData._SfxStageWalk);
            m_PrivateData.m_ePortalState = eWaveState.WAVE_LEAVING;
            m_COBigDaddyAnim.onLeaving();
            m_PrivateData.m_fHappyTime = 0;
        }
    }

    void StartHappyDaddy(float fTime)
    {
        m_PrivateData.m_ePortalState = eWaveState.WAVE_EMIT_HAPPY;
        m_COBigDaddyAnim.onHeappy();
        m_PrivateData.m_fHappyTime = fTime;
    }

    /// <summary>
    /// Callers check that index+1 is within _ExtraWaves before calling this.
    /// </summary>
    void InitNextWaveMonsters()
    {
        m_PrivateData.m_nCurrtentAddWave++;
    }

    /// <summary>
    /// Spawns at the carrier's current position: ordinary monsters through
    /// MonsterManager.CreateMonster, the boss by direct Instantiate. It then sets path, money,
    /// armor, wave and boss flag, takes one off the current sub-wave, and advances the new monster
    /// by fDeltaTime to absorb timer overshoot.
    /// </summary>
    protected virtual void SpawnMonster(bool bIsBoss, float fDeltaTime)
    {
        Monster coMonster =  null;
        float fBossArmorScale = 1f;
        // Also saved in PrivateData, so CreateMonsterAndLoadData later creates loaded monsters at
        // the last emit point.
        m_PrivateData.m_vStartPosSpline = m_COTransform.position;

        if (bIsBoss == false)
        {
            coMonster = MonsterManager.instance.CreateMonster(MonstersToSpawn, 
                                                                m_PrivateData.m_vStartPosSpline, 
                                                                Quaternion.identity);
        }
        else
        {
            GameObject goBoss = Instantiate(MonstersBoss, m_PrivateData.m_vStartPosSpline, Quaternion.identity) as GameObject;
            fBossArmorScale = BossArmorScaleParam;

            coMonster = goBoss.GetComponent<Monster>();
            // A boss-only wave continues the carrier's saved walk time; otherwise the boss starts
            // its walk from the beginning.
            if (m_PrivateData.m_nTotalMonstersToSpawn == 0)
            {
                coMonster.SetAnimWalkNormalizedTime(m_fAnimEnteringNormalized);
            }
            else
            {
                coMonster.SetAnimWalkNormalizedTime(0f);
            }
        }
        coMonster.transform.parent = MonsterManager.instance.transform;

        coMonster.Spline = _ExtraWaves[m_PrivateData.m_nCurrtentAddWave].COPath;
        if (!_ExtraWaves[m_PrivateData.m_nCurrtentAddWave]._FoolMoney)
        {
            coMonster.MonsterDestroyMoney = m_PrivateData.m_fMonsterDestroyMoney;
        }
        else
        {
            // _FoolMoney sub-waves hand out the same amount with a negative sign.
            coMonster.MonsterDestroyMoney = -m_PrivateData.m_fMonsterDestroyMoney;
        }
        coMonster.WaveID = m_PrivateData.m_nWaveID;
        coMonster.ExtraArmor = Level.instance.GetMonstersExtraArmor() * fBossArmorScale;
        coMonster.ParentWave = this;

        coMonster.IsBoss = bIsBoss;
        if (bIsBoss)
        {
            // For a boss, the level-based armor above is replaced; for example, extra factor 0.5
            // and scale 2 give (1 + 0.5) * 2 = 3.
            coMonster.ExtraArmor = (1f + WaveManager.instance.ExtraMonstersInWave) * fBossArmorScale;
        }

        // Launch force and angle come from a MonsterOutAngle found under the sub-wave's path; the
        // boss never uses it.
        if (!bIsBoss && _ExtraWaves[m_PrivateData.m_nCurrtentAddWave].COMonsterOutAngle)
        {
            coMonster.InitEnterData(_ExtraWaves[m_PrivateData.m_nCurrtentAddWave].COMonsterOutAngle.ForceAndAnge);
        }
        MonsterManager.instance.EvCreateMonster(coMonster);
        
        _ExtraWaves[m_PrivateData.m_nCurrtentAddWave].NumMonstersToSpawn--;
        // Compared before the increment below, so index k gives the power-up to the (k+1)th
        // monster spawned by this wave.
        if (PowerUp && m_PrivateData.m_nTotalMonstersSpawned == m_PrivateData.m_nNumMonsterHavePowerUp)
        {
            coMonster.GOPowerUp = PowerUp;
        }
        m_PrivateData.m_nTotalMonstersSpawned++;

        coMonster.COScaleFromZero.MyUpdate(fDeltaTime);
        coMonster.UpdateEntering(fDeltaTime);
    }

    /// <summary>
    /// Prepares the walk out: spline position 0 on the leave spline with the same base speed as the
    /// walk in. The state is set afterwards by StartHappyDaddy or EndHappyDaddy.
    /// </summary>
    public virtual void InitLeavingPortal()
    {
        m_PrivateData.m_fTimer = TimeToReachPortal;
        m_COTransform.position = m_PortalLeaveSpline.GetPosition(0f);
        m_PrivateData.m_fWaveSplinePos = 0;
        m_PrivateData.m_fSpeed = (1f / TimeToReachPortal);
    }

    /// <summary>
    /// Used after the boss spawns: the carrier skips walking out, jumps to the end of the leave
    /// spline, hides, and tells WaveManager that emission has ended.
    /// </summary>
    void HideBoss()
    {
        WaveManager.instance.EvWaveEndEmiting(this);
        m_COTransform.position = m_PortalLeaveSpline.GetPosition(1f);
        m_PrivateData.m_ePortalState = eWaveState.WAVE_LEFT;
        m_COBigDaddyAnim.onNotActive();
        m_PrivateData.m_fTimer = 0f;
        SetVisible(false);
    }

    /// <summary>
    /// Turns every cached skinned and plain mesh renderer under the wave on or off.
    /// </summary>
    protected void SetVisible(bool visible)
    {
        if (m_SkinnedMeshRenderer.Length > 0)
        {
            foreach (SkinnedMeshRenderer skin in m_SkinnedMeshRenderer)
            {
                skin.enabled = visible;
            }
        }

        if (m_COMeshRenderer.Length > 0)
        {
            foreach (MeshRenderer mesh in m_COMeshRenderer)
            {
                mesh.enabled = visible;
            }
        }
    }
    #region Save & Load
    /// <summary>
    /// The key is the game object name, so each wave needs a distinct name for its data to load
    /// back correctly.
    /// </summary>
    public void Save()
	{
        JellyPrefs.SaveObject(gameObject.name, m_PrivateData);
	}

	/// <summary>
	/// Replaces all runtime state with the saved copy, restores the extra enter path if one was in
	/// use, and sets visibility, position and animation to match the saved state.
	/// </summary>
	public void Load()
	{
        m_PrivateData = JellyPrefs.LoadObject(gameObject.name, typeof(PrivateData)) as PrivateData;

        // An index of -1 means the default enter path set in Start is still in use.
        if (AddWaveEnterPath.Length > 0 && m_PrivateData.m_nCurrEnterpath >= 0)
        {
            m_PortalEnterSpline = AddWaveEnterPath[m_PrivateData.m_nCurrEnterpath].GetComponent<RNS>();
        }

        switch (m_PrivateData.m_ePortalState)
        {
            case eWaveState.WAVE_NOT_ACTIVE:
                SetVisible(false);
                m_COBigDaddyAnim.onNotActive();
                break;
            case eWaveState.WAVE_WAITING:
                // A waiting carrier is placed but not shown, matching the hidden state it has
                // before InitPortal.
                m_COTransform.position = m_PortalEnterSpline.GetPosition(m_PrivateData.m_fWaveSplinePos);
                break;
            case eWaveState.WAVE_ENTERING:
                SetVisible(true);
                m_COTransform.position = m_PortalEnterSpline.GetPosition(m_PrivateData.m_fWaveSplinePos);
                m_COBigDaddyAnim.EnableAnimation(true);
                m_COBigDaddyAnim.onEntering();
                break;
            case eWaveState.WAVE_EMITING:
                SetVisible(true);
                m_COTransform.position = m_PortalEnterSpline.GetPosition(m_PrivateData.m_fWaveSplinePos);
                m_COBigDaddyAnim.EnableAnimation(true);
                m_COBigDaddyAnim.onEmitting();
                break;
            case eWaveState.WAVE_EMIT_HAPPY:
                SetVisible(true);
                // From the happy state on, the saved spline position refers to the leave spline,
                // since InitLeavingPortal reset it before the happy state began.
                m_COTransform.position = m_PortalLeaveSpline.GetPosition(m_PrivateData.m_fWaveSplinePos);
                m_COBigDaddyAnim.EnableAnimation(true);
                m_COBigDaddyAnim.onHeappy();
                break;
            case eWaveState.WAVE_LEAVING:
                SetVisible(true);
                m_COTransform.position = m_PortalLeaveSpline.GetPosition(m_PrivateData.m_fWaveSplinePos);
                m_COBigDaddyAnim.EnableAnimation(true);
                m_COBigDaddyAnim.onLeaving();
                break;
            case eWaveState.WAVE_LEFT:
                SetVisible(false);
                m_COTransform.position = m_PortalLeaveSpline.GetPosition(m_PrivateData.m_fWaveSplinePos);
                m_COBigDaddyAnim.onNotActive();
                break;
        }
        HelperClass.instance.CalcPosY(m_COTransform);
	}

    /// <summary>
    /// Rebuilds one saved monster at the last emit point and lets Monster.Load restore the rest.
    /// Unlike SpawnMonster, it instantiates directly and does not call
    /// MonsterManager.EvCreateMonster. The spawned count still goes up, so the power-up index keeps
    /// lining up with later spawns.
    /// </summary>
    public Monster CreateMonsterAndLoadData(Monster.PrivateData pMonsterData, string strLoadKey)
    {
        GameObject goMonster;
        float fBossArmorScale = 1f;
        if (pMonsterData.m_bIsBoss == false)
        {
            goMonster = Instantiate(MonstersToSpawn, m_PrivateData.m_vStartPosSpline, Quaternion.identity) as GameObject;
        }
        else
        {
            goMonster =  Instantiate(MonstersBoss, m_PrivateData.m_vStartPosSpline, Quaternion.identity) as GameObject;
            fBossArmorScale = BossArmorScaleParam;
        }

        Monster coMonster = goMonster.GetComponent<Monster>();
        coMonster.ParentWave = this;
        goMonster.transform.parent = MonsterManager.instance.transform;

        coMonster.ExtraArmor = Level.instance.GetMonstersExtraArmor() * fBossArmorScale;
        coMonster.Load(strLoadKey, pMonsterData);
        m_PrivateData.m_nTotalMonstersSpawned++;
        return coMonster;
    }

	#endregion

    /// <summary>
    /// Decides what follows an empty sub-wave, in this order: the next extra enter path, then the
    /// next sub-wave in place, then a boss or leaving. For example, with 2 extra paths and 3
    /// sub-waves, sub-wave 1 is emitted on path 0, sub-wave 2 on path 1, and then the boss or the
    /// walk out follows.
    /// </summary>
    private void EvEndEmitingCurrentWave()
    {
        if (m_PrivateData.m_nCurrEnterpath + 1 < AddWaveEnterPath.Length)
        {
            EvGoToNextEmitPoint();
            return;
        }

        if (m_PrivateData.m_nCurrtentAddWave + 1 < _ExtraWaves.Length)
        {
            InitNextWaveMonsters();
        }
        else
        {
            if (MonstersBoss)
            {
                m_COBigDaddyAnim.onNotActive();
                SpawnMonster(true, 0);
                HideBoss();
                m_PrivateData.m_fTimer = 0;
            }
            else
            {
                InitLeavingPortal();
                // Happy time is granted only when nothing was killed during emission; the flag is
                // cleared so the next emission starts fresh.
                if (!m_PrivateData.m_bMonsterChildKilled)
                {
                    StartHappyDaddy(HappyTime);
                }
                else
                {
                    EndHappyDaddy();
                }
                m_PrivateData.m_bMonsterChildKilled = false;
                // Raised only on this path; the boss path reports the end of emission to
                // WaveManager through HideBoss instead.
                if (EventWaveEndedEmiting != null) EventWaveEndedEmiting(this);

            }
        }
        
    }

    /// <summary>
    /// A monster at the end cuts any happy state short and is counted; when no active monsters are
    /// left, GameStatus is told the wave is done.
    /// </summary>
    public void EvMonsterReachEndPath(Monster coMonster)
    {
        if (m_PrivateData.m_ePortalState == eWaveState.WAVE_EMIT_HAPPY)
        {
            EndHappyDaddy();
        }

        m_PrivateData.m_nNumMonstersReachEnd++;
        m_PrivateData.m_nNumActiveMonsters--;

        if (m_PrivateData.m_nNumActiveMonsters <= 0)
        {
            GameStatus.instance.EvWaveDestroid(this);
        }
    }

    /// <summary>
    /// A kill during emission sets the flag that later denies the happy state; a kill while happy
    /// starts the walk out at once.
    /// </summary>
    public void EvMonsterKilled(Monster coMonster)
    {
        if (m_PrivateData.m_ePortalState == eWaveState.WAVE_EMITING)
        {
            m_PrivateData.m_bMonsterChildKilled = true;
        }
        else if (m_PrivateData.m_ePortalState == eWaveState.WAVE_EMIT_HAPPY)
        {
            EndHappyDaddy();
        }

        m_PrivateData.m_nNumActiveMonsters--;

        if (m_PrivateData.m_nNumActiveMonsters <= 0)
        {
            GameStatus.instance.EvWaveDestroid(this);
        }
    }

    /// <summary>
    /// Freezes any wave that is still in play: if no lives are left the carrier celebrates for an
    /// effectively endless time, otherwise it goes idle. WAVE_END_GAME is a no-op in LogicUpdate
    /// and is not overridden by EndHappyDaddy.
    /// </summary>
    public void EvEndGame()
    {
        if (m_PrivateData.m_ePortalState != eWaveState.WAVE_NOT_ACTIVE && 
                m_PrivateData.m_ePortalState != eWaveState.WAVE_LEFT)
        {
            SoundManager.instance.StopSound(m_COBigDaddyData._SfxStageWalk);
            if (GameStatus.instance.CurrentLife <= 0)
            {
                StartHappyDaddy(10000000f);
                SoundManager.instance.PlaySound(m_COBigDaddyData.SfxStageEnter);
            }
            else
            {
                m_COBigDaddyAnim.onNotActive();
            }
            m_PrivateData.m_ePortalState = eWaveState.WAVE_END_GAME;
        }
    }

    public void EvPauseEnabled()
    {
        m_COBigDaddyAnim.PauseAnim(true);
    }
    public void EvPauseDisabled()
    {
        m_COBigDaddyAnim.PauseAnim(false);
    }

    /// <summary>
    /// Zeroing the time makes the next UpdateHappy start leaving, so the carrier clears the way for
    /// the next wave.
    /// </summary>
    public void EvNextWaveEntering()
    {
        if (m_PrivateData.m_ePortalState == eWaveState.WAVE_EMIT_HAPPY)
        {
            m_PrivateData.m_fHappyTime = 0;
        }
    }

    /// <summary>
    /// Switches to the next extra enter path and, when one is left, the next sub-wave, then sends
    /// the carrier back into WAVE_ENTERING from the start of that path. Its position is set by the
    /// next UpdateEntering, and the current speed is kept. WaveManager is told that emission ended
    /// only on the first switch.
    /// </summary>
    private void EvGoToNextEmitPoint()
    {
        m_PrivateData.m_nCurrEnterpath++;
        if (m_PrivateData.m_nCurrtentAddWave + 1 < _ExtraWaves.Length)
        {
            InitNextWaveMonsters();
        }
        else
        {
            Debug.LogWarning("nie ma dodatkowych sciezek i liczba emitowanych potworkow");
        }

        m_PortalEnterSpline = AddWaveEnterPath[m_PrivateData.m_nCurrEnterpath].GetComponent<RNS>();
        m_COBigDaddyAnim.onEntering();
        m_PrivateData.m_fTimer = TimeToReachPortal;
        m_PrivateData.m_fWaveSplinePos = 0;
        m_PrivateData.m_ePortalState = eWaveState.WAVE_ENTERING;
        if (m_PrivateData.m_nCurrEnterpath == 0)
        {
            WaveManager.instance.EvWaveEndEmiting(this);
        }
    }

    /// <summary>
    /// One inspector-set group of monsters with its own path, count, money flag and armor; its
    /// runtime count is rebuilt by Init and Restart.
    /// </summary>
    [System.Serializable]
    public class WaveData
    {
        public GameObject _MonstersPath;
        public bool _FoolMoney;
        public float _MonsterExtraArmor;
        public int     _NumMonsters = 1;
        private MonsterOutAngle m_COMonsterOutAngle;
        private RNS m_COPath;
        /// <summary>
        /// Monsters still to spawn from this group; SpawnMonster takes one off each time.
        /// </summary>
        private int m_nNumMonstersToSpawn;
        private float m_fExtraMonstersInWave;

        public WaveData(GameObject goMonsterPath, int nNumMonsters, bool bFoolMoney, float fMonsterExtraArmor)
        {
            _MonstersPath = goMonsterPath;
            _NumMonsters = nNumMonsters;
            _FoolMoney  = bFoolMoney;
            _MonsterExtraArmor = fMonsterExtraArmor;
        }

        public MonsterOutAngle COMonsterOutAngle { get{ return m_COMonsterOutAngle; } }
        public RNS COPath { get { return m_COPath; } set { m_COPath = value; } }
        public int NumMonstersToSpawn { get { return m_nNumMonstersToSpawn; } set { m_nNumMonstersToSpawn = value; } }

        /// <summary>
        /// The count adds the truncated extra share: 3 monsters with factor 0.5 give 3 + (int)1.5 =
        /// 4. Without its own path it uses the wave's monster spline, and the launch settings come
        /// from a MonsterOutAngle under that path.
        /// </summary>
        public void Init(RNS defaultPath, float fExtraMonsters)
        {
            m_fExtraMonstersInWave = fExtraMonsters;
            m_nNumMonstersToSpawn = _NumMonsters + (int)(_NumMonsters * m_fExtraMonstersInWave);
            if (_MonstersPath)
            {
                m_COPath = _MonstersPath.GetComponent<RNS>();
            }
            else
            {
                m_COPath = defaultPath;
            }
            m_COMonsterOutAngle = m_COPath.gameObject.GetComponentInChildren<MonsterOutAngle>();
        }

        /// <summary>
        /// Rebuilds the count from the base number and the factor saved by Init, so Init must have
        /// run first.
        /// </summary>
        public void Restart()
        {
            m_nNumMonstersToSpawn = _NumMonsters + (int)(_NumMonsters * m_fExtraMonstersInWave);
        }
    }

    /// <summary>
    /// Usual order in a run: WAITING, ENTERING, EMITING, then either EMIT_HAPPY and LEAVING to
    /// LEFT, or straight to LEFT after a boss.
    /// </summary>
    public enum eWaveState
    {
        WAVE_NOT_ACTIVE = 0,
        WAVE_WAITING,
        WAVE_ENTERING,
        WAVE_EMITING,
        WAVE_LEAVING,
        WAVE_LEFT,
        WAVE_EMIT_HAPPY,
        WAVE_END_GAME,
    }

    public delegate void delegateEvWave(Wave coWave);

    /// <summary>
    /// Everything Save writes and Load restores for a wave.
    /// </summary>
    public class PrivateData
    {
        public bool m_bMonsterChildKilled;
        public bool m_bWaitToEmitMonsters;
        public int m_nWaveID;
        /// <summary>
        /// Index into _ExtraWaves of the sub-wave currently emitting.
        /// </summary>
        public int m_nCurrtentAddWave;
        public int m_nTotalMonstersToSpawn;
        public int m_nTotalMonstersSpawned;
        /// <summary>
        /// Zero-based spawn number that receives PowerUp.
        /// </summary>
        public int m_nNumMonsterHavePowerUp;
        public int m_nNumActiveMonsters;
        public int m_nNumMonstersReachEnd;
        public float m_fSpeed;
        public float m_fTimer;
        public float m_fMonsterDestroyMoney;
        public float m_fHappyTime;
        public float m_fWaveSplinePos;
        /// <summary>
        /// Last emit position, used as the spawn point for monsters rebuilt on load.
        /// </summary>
        public Vector3 m_vStartPosSpline;
    
        public eWaveState m_ePortalState;

        /// <summary>
        /// -1 means the default enter path; otherwise an index into AddWaveEnterPath.
        /// </summary>
        public int m_nCurrEnterpath = -1;
    }    
}
