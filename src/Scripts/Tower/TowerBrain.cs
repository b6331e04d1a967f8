/*
 * Runs the research building that unlocks tower types: holding the mouse on it opens a menu,
 * picking a button starts a timed research, and when that ends the tower is unlocked and an event
 * fires. TowerBrain sets itself as the static instance, subscribes LogicUpdate to
 * LogicManager.EventLogicUpdate, and advances an EBrainState machine only while the level is in
 * MODE_NORMAL. Timer, research index and the used-up entries live in PrivateData, which Save and
 * Load persist together with the last pressed button's name. Lookup methods let other code ask
 * whether a tower prefab is researchable and at what price.
 */
using System;
using UnityEngine;

public class TowerBrain : StageObj
{
    #region Types
    /// <summary>
    /// A research runs IDLE → PRESSED on click → IDLE with the menu open → START_THINKING after a
    /// button pick → THINKING → FINISHED_THINKING → FINISHED_THINKING2 → IDLE.
    /// </summary>
    public enum EBrainState
    {
        IDLE,
        PRESSED,
        START_THINKING,
        THINKING,
        FINISHED_THINKING,
        FINISHED_THINKING2
    }

    /// <summary>
    /// One researchable tower as set in the inspector. IsActive is cleared once its research is
    /// picked, reset by RestartStage and restored by Load from PrivateData.
    /// </summary>
    [Serializable]
    public class ResearchData
    {
        public GameObject _Tower;
        public float _ResearchTime = 1.0f;
        public float _ResearchCost = 10.0f;
        private bool m_bIsActive = true;

        public bool IsActive
        {
            get { return m_bIsActive; }
            set { m_bIsActive = value; }
        }
    }

    /// <summary>
    /// Everything Save writes through JellyPrefs. m_tActiveTowers and m_tActiveTowersName run
    /// parallel to _AvailableTowers: false marks an entry whose research was picked, and the name
    /// is the button that picked it.
    /// </summary>
    public class PrivateData
    {
        public float m_fTimerResearch;
        public float m_fResearchTime;
        public float m_fTimerShowComleted;
        public int m_nResearchIndex;
        public EBrainState m_eBrainState;
        public bool[] m_tActiveTowers;
        public string[] m_tActiveTowersName;
    }
    #endregion

    #region Static variables
    /// <summary>
    /// Seconds the mouse button must stay down after a click before the menu opens.
    /// </summary>
    private const float TIME_PRESSED_TO_SHOW_MENU = 0.1f;
    #endregion

    #region Private variables
    float m_fTimePressed;
    Animation m_COAnimation;
    /// <summary>
    /// Button of the research in progress; every handler from START_THINKING onward acts on it.
    /// </summary>
    GuiButtonBrainTower m_COLastPressedButton;
    PrivateData m_PrivateData = new PrivateData();
    #endregion
    
    #region Public variables
    /// <summary>
    /// Set in Awake; a second TowerBrain logs an error and then takes its place.
    /// </summary>
    public static TowerBrain instance;
    public Vector2 _StartUvEureka;
    public Vector2 _EndUvEureka;
    public AudioSource _SfxShowIcons;
    public AudioSource _SfxStartThinking;
    public AudioSource _SfxEndThinking;
    public GameObject _Tutorial;
    public bool _ShowTutorial;
    public GameObject _TowerVector;
    public ResearchData[] _AvailableTowers;
    #endregion

    #region Events
    public delegate void delegateEvReasearch(String strName);
    public static event delegateEvReasearch EventReasearchCompleted;
    #endregion

    #region Private methods
    void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("Moze byc tylko jedna wieza Brain na planszy !!!");
        }
        // Arrays are sized from _AvailableTowers and start all true, meaning nothing has been
        // researched.
        m_PrivateData.m_tActiveTowersName = new String[_AvailableTowers.Length];
        m_PrivateData.m_tActiveTowers = new bool[_AvailableTowers.Length];
        for (int i = 0; i < m_PrivateData.m_tActiveTowers.Length; ++i)
        {
            m_PrivateData.m_tActiveTowers[i] = true;
        }
        instance = this;
        // The "think" and "idle" clips played later must exist on the Animation found under
        // _TowerVector.
        m_COAnimation = _TowerVector.GetComponentInChildren<Animation>();
        if (!_ShowTutorial && _Tutorial != null)
        {
            _Tutorial.SetActiveRecursively(false);
        }
        // Paired with the unsubscribe in OnDestroy, so a destroyed brain stops receiving ticks.
        LogicManager.EventLogicUpdate += LogicUpdate;
    }

    void OnDestroy()
    {
        LogicManager.EventLogicUpdate -= LogicUpdate;
    }

    private void LogicUpdate()
    {
        // Outside MODE_NORMAL every timer and transition is frozen.
        if (Level.instance.StageState == Level.EGameState.MODE_NORMAL)
        {
            switch (m_PrivateData.m_eBrainState)
            {
                case EBrainState.IDLE:
                    break;
                case EBrainState.PRESSED:
                    UpdatePressed();
                    break;
                case EBrainState.START_THINKING:
                    UpdateStartThinking();
                    break;
                case EBrainState.THINKING:
                    UpdateThinking();
                    break;
                case EBrainState.FINISHED_THINKING:
                    UpdateFinishCompleted();
                    break;
                case EBrainState.FINISHED_THINKING2:
                    UpdateFinishCompleted2();
                    break;
            }
        }
    }

    /// <summary>
    /// Counts with Time.deltaTime rather than LogicManager.deltaTime. Holding for 0.1 s opens the
    /// menu and returns to IDLE; releasing earlier returns to IDLE without it. Either way the hold
    /// time is cleared.
    /// </summary>
    private void UpdatePressed()
    {
        if (Input.GetMouseButton(0))
        {
            m_fTimePressed += Time.deltaTime;
            if (m_fTimePressed >= TIME_PRESSED_TO_SHOW_MENU)
            {
                _SfxShowIcons.Play();
                m_COAnimation.Rewind("idle");
                m_COAnimation.Play("idle");
                GUIMenuTowerBrain.instance.ShowMenu();
                m_PrivateData.m_eBrainState = EBrainState.IDLE;
                m_fTimePressed = 0.0f;
            }
        }
        else
        {
            m_PrivateData.m_eBrainState = EBrainState.IDLE;
            m_fTimePressed = 0.0f;
        }
    }

    /// <summary>
    /// Reports progress as timer over research time; e.g. a 4 s research at 1 s gives 0.25. At the
    /// end the timer is clamped so a saved fraction never exceeds 1, and the button is moved by
    /// (32, 32) and switched to its tower icon; UpdateFinishCompleted2 later moves it back by the
    /// same amount.
    /// </summary>
    private void UpdateThinking()
    {
        m_PrivateData.m_fTimerResearch += LogicManager.deltaTime;
        if (m_PrivateData.m_fTimerResearch >= m_PrivateData.m_fResearchTime)
        {
            m_PrivateData.m_fTimerResearch = m_PrivateData.m_fResearchTime;
            m_COAnimation.CrossFade("idle");
            m_PrivateData.m_eBrainState = EBrainState.FINISHED_THINKING;
            m_PrivateData.m_fTimerShowComleted = 0;
            m_COLastPressedButton.SetIconVisible(1);
            GUIMenuTowerBrain.instance.UnparentThinkingIcon();
            m_COLastPressedButton.InitAsTowerIcon();
            m_COLastPressedButton.transform.localPosition += new Vector3(32, 32,0);
            m_COLastPressedButton.GONotActive.active = false;
            m_COLastPressedButton.GOPrice.active = false;
            m_COLastPressedButton.onUnselectTower();
        }
        else
        {
            m_COLastPressedButton.SetIconVisible(m_PrivateData.m_fTimerResearch / m_PrivateData.m_fResearchTime);
        }
    }

    /// <summary>
    /// Waits for the button's GameObject to be inactive, then activates it again with the Eureka
    /// UVs and the end sound and moves on.
    /// </summary>
    private void UpdateFinishCompleted()
    {
        if (!m_COLastPressedButton.gameObject.active)
        {
            m_COLastPressedButton.gameObject.active = true;
            m_COLastPressedButton.onClickTower();
            m_COLastPressedButton.SetUV(_StartUvEureka, _EndUvEureka);
            m_PrivateData.m_eBrainState = EBrainState.FINISHED_THINKING2;
            _SfxEndThinking.Play();
        }
    }

    /// <summary>
    /// After 1.5 s of logic time it undoes the (32, 32) offset, returns the button to the menu as a
    /// research icon, unlocks the tower in GUICamera, raises EventReasearchCompleted with the
    /// tower's name if anything subscribed, and reports the invention for achievements.
    /// </summary>
    private void UpdateFinishCompleted2()
    {
        m_PrivateData.m_fTimerShowComleted += LogicManager.deltaTime;
        if (m_PrivateData.m_fTimerShowComleted >= 1.5f)
        {
            m_COLastPressedButton.transform.localPosition -= new Vector3(32, 32, 0);
            m_COLastPressedButton.InitAsResearchIcon();
            m_PrivateData.m_eBrainState = EBrainState.IDLE;
            GUIMenuTowerBrain.instance.SetParentThinkingIcon(m_COLastPressedButton.gameObject);
            m_COLastPressedButton.onUnselectTower();
            GUICamera.instance.UnlockTower(m_COLastPressedButton.AvailableTower);
            if (EventReasearchCompleted != null)
            {
                EventReasearchCompleted(m_COLastPressedButton.AvailableTower.name);
            }
            JDAchievements.instance.EvTowerInvented();
        }
    }

    /// <summary>
    /// Waits until the button's ScaleShake reports EStateNotVisible, then shows the button as the
    /// research icon and starts the timer with the research time of the entry chosen in
    /// EvButtonBrainTowerClick.
    /// </summary>
    private void UpdateStartThinking()
    {
        if (m_COLastPressedButton.COScaleShake.State == ScaleShake.EState.EStateNotVisible)
        {
            m_COLastPressedButton.gameObject.SetActiveRecursively(true);
            m_COLastPressedButton.GOPrice.active = false;
            m_COLastPressedButton.InitAsResearchIcon();
            GUIMenuTowerBrain.instance.ShowResearchTower(m_COLastPressedButton);
            StartResearch(m_COLastPressedButton.AvailableTower, _AvailableTowers[m_PrivateData.m_nResearchIndex]._ResearchTime);
        }
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Stores the button by name; Load finds it again through GUIMenuTowerBrain.GetButton.
    /// </summary>
    public void Save()
    {
        JellyPrefs.SaveObject("BrainTower", m_PrivateData);
        if (m_COLastPressedButton != null)
        {
            SecurePrefs.SetString("BrainLastButt", m_COLastPressedButton.name);
        }
    }

    /// <summary>
    /// Replaces PrivateData as a whole, so the saved arrays must hold at least
    /// _AvailableTowers.Length entries. Used-up entries mark their buttons as pressed.
    /// </summary>
    public void Load()
    {
        m_PrivateData = JellyPrefs.LoadObject("BrainTower", typeof(PrivateData)) as PrivateData;
        for (int i = 0; i < _AvailableTowers.Length; ++i)
        {
            _AvailableTowers[i].IsActive = m_PrivateData.m_tActiveTowers[i];
            if (!m_PrivateData.m_tActiveTowers[i])
            {
                GUIMenuTowerBrain.instance.GetButton(m_PrivateData.m_tActiveTowersName[i]).WasPressed = true;
            }
        }
        // START_THINKING only needs the button back, since the next tick resumes the wait.
        // THINKING rebuilds the research UI at the saved fraction and keeps counting. Both finish
        // states collapse to IDLE and unlock the tower at once, without the event or the
        // achievement call. PRESSED has no case, and the next UpdatePressed drops it to IDLE
        // unless the mouse is held.
        switch (m_PrivateData.m_eBrainState)
        {
            case EBrainState.IDLE:
                break;
            case EBrainState.START_THINKING:
                m_COLastPressedButton = GUIMenuTowerBrain.instance.GetButton(SecurePrefs.GetString("BrainLastButt", String.Empty));
                break;
            case EBrainState.THINKING:
                m_COLastPressedButton = GUIMenuTowerBrain.instance.GetButton(SecurePrefs.GetString("BrainLastButt", String.Empty));
                m_COLastPressedButton.gameObject.SetActiveRecursively(true);
                m_COLastPressedButton.GOPrice.active = false;
                m_COLastPressedButton.InitAsResearchIcon();
                m_COLastPressedButton.SetIconVisible(m_PrivateData.m_fTimerResearch / m_PrivateData.m_fResearchTime);
                GUIMenuTowerBrain.instance.ShowResearchTower(m_COLastPressedButton);
                m_COAnimation.CrossFade("think");
                break;
            case EBrainState.FINISHED_THINKING:
                m_PrivateData.m_eBrainState = EBrainState.IDLE;
                m_COLastPressedButton = GUIMenuTowerBrain.instance.GetButton(SecurePrefs.GetString("BrainLastButt", String.Empty));
                GUICamera.instance.UnlockTower(m_COLastPressedButton.AvailableTower);
                break;
            case EBrainState.FINISHED_THINKING2:
                m_PrivateData.m_eBrainState = EBrainState.IDLE;
                m_COLastPressedButton = GUIMenuTowerBrain.instance.GetButton(SecurePrefs.GetString("BrainLastButt", String.Empty));
                GUICamera.instance.UnlockTower(m_COLastPressedButton.AvailableTower);
                break;
        }
    }
    #region StageObj methods
    /// <summary>
    /// Starts a hold only from IDLE with the menu closed; the first such click also shrinks away
    /// the tutorial if it is showing.
    /// </summary>
    public override void EvMouseLBClick()
    {
        if (m_PrivateData.m_eBrainState == EBrainState.IDLE && !GUIMenuTowerBrain.instance.IsVisible)
        {
            m_PrivateData.m_eBrainState = EBrainState.PRESSED;
            if (_ShowTutorial && _Tutorial != null && _Tutorial.active)
            {
                ScaleObjToZero COScale = _Tutorial.AddComponent<ScaleObjToZero>();
                COScale._EndAction = ScaleObjToZero.EAction.OBJECT_DEACTIVATE;
                _ShowTutorial = false;
            }
        }
    }
    #endregion

    /// <summary>
    /// Picks the first still active entry whose tower is the button's; if none matches, the button
    /// is stored but the state stays as it was. The entry is used up at once, before the research
    /// starts.
    /// </summary>
    public void EvButtonBrainTowerClick(GuiButtonBrainTower coButton)
    {
        m_COLastPressedButton = coButton;
        for (int i = 0; i < _AvailableTowers.Length; ++i)
        {
            if (_AvailableTowers[i].IsActive && _AvailableTowers[i]._Tower == coButton.AvailableTower)
            {
                m_PrivateData.m_nResearchIndex = i;
                _AvailableTowers[i].IsActive = false;
                m_PrivateData.m_tActiveTowers[i] = false;
                m_PrivateData.m_tActiveTowersName[i] = m_COLastPressedButton.name;
                m_PrivateData.m_eBrainState = EBrainState.START_THINKING;
                _SfxStartThinking.Play();
                break;
            }
        }
    }

    /// <summary>
    /// Matches any entry by reference, active or not.
    /// </summary>
    public bool IsAvailableTower(GameObject goTower)
    {
        for (int i = 0; i < _AvailableTowers.Length; ++i)
        {
            if (_AvailableTowers[i]._Tower == goTower)
            {                
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches by name, then stores the given object in the entry so that the reference comparisons
    /// in the other lookups match it afterwards.
    /// </summary>
    public bool IsAvailableTowerAndInit(GameObject goTower)
    {
        for (int i = 0; i < _AvailableTowers.Length; ++i)
        {
            if (_AvailableTowers[i]._Tower.name == goTower.name)
            {
                _AvailableTowers[i]._Tower = goTower;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only entries not yet researched count.
    /// </summary>
    public bool IsActiveTower(GameObject goTower)
    {
        for (int i = 0; i < _AvailableTowers.Length; ++i)
        {
            if (_AvailableTowers[i].IsActive && _AvailableTowers[i]._Tower == goTower)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Returns null when no active entry holds the tower.
    /// </summary>
    public ResearchData GetTowerResearchData(GameObject goTower)
    {
        for (int i = 0; i < _AvailableTowers.Length; ++i)
        {
            if (_AvailableTowers[i].IsActive && _AvailableTowers[i]._Tower == goTower)
            {
                return _AvailableTowers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Makes every entry researchable again and stops any research; timers and stored button names
    /// are left as they are.
    /// </summary>
    public void RestartStage()
    {
        for (int i = 0; i < _AvailableTowers.Length; ++i)
        {
            _AvailableTowers[i].IsActive = true;
            m_PrivateData.m_tActiveTowers[i] = true;
        }
        m_PrivateData.m_eBrainState = EBrainState.IDLE;
    }

    /// <summary>
    /// Plays the think clip and restarts the timer; the duration comes from fTimeResearch.
    /// </summary>
    public void StartResearch(GameObject goTower, float fTimeResearch)
    {
        m_PrivateData.m_eBrainState = EBrainState.THINKING;
        m_COAnimation.CrossFade("think");
        m_PrivateData.m_fResearchTime = fTimeResearch;
        m_PrivateData.m_fTimerResearch = 0.0f;
    }

    /// <summary>
    /// Searches all entries, active or not; an unknown tower logs an error and costs 0.
    /// </summary>
    public float GetTowerResearchPrice(GameObject goTower)
    {
        for (int i = 0; i < _AvailableTowers.Length; ++i)
        {
            if (_AvailableTowers[i]._Tower == goTower)
            {
                return _AvailableTowers[i]._ResearchCost;
            }
        }
        Debug.LogError("Nie ma takiego typu wiezy !!!!!!!!!");
        return 0;
    }

    public void ShowTutorial(bool bVisible)
    {
        if (_Tutorial != null)
        {
            _Tutorial.SetActiveRecursively(bVisible);
        }
    }
    #endregion
}
