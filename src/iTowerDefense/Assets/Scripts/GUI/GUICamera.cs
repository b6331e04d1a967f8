/*
 * Runs the in-game GUI layer: it gets the stage scene loaded, builds the row of tower icons and
 * routes dialog and button input. Awake picks a path: when no Level exists yet, the stage is
 * loaded additively (directly, or after an asset-bundle download). When a Level exists, the GUI is
 * set up straight away. While loading, Update polls the async load and advances the loading bar,
 * then InitGuiForStage lays out icons, restores a saved game and fades out the loading screen. The
 * nested TowerIconManager holds the ordered visible icons, whose order sets each icon's x position
 * and what gets saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/GUI/GUICamera")]
public class GUICamera : MonoBehaviour
{
    public const int ICON_SIZE = 50;
    public const int ICON_HALF_SIZE = ICON_SIZE >> 1;
    public const int ICON_OFFSET_FROM_RIGHT = 10;

    /// <summary>
    /// Set in Awake to the latest instance. A second instance only logs a message and still takes
    /// over the reference.
    /// </summary>
    public static GUICamera instance;

    public GameObject _TowerIcons;

    public Camera COGUICamera { get { return _GUICamera; } }

    public Camera _GUICamera;

    public DialogPauseMenu _GODialogPause;
    public GameObject _GODialogEndGame;
    public DialogEndGame _CODialogEndGame;
    public DialogTutorial _GODialogTutorial;
    public DialogGeneral _CODialogGeneral;
    public DialogConfirm _CODialogConfirm;
    public GameObject _GOBtnPause;
    public DialogManager _DialogManager;
    public GUIButtonPlay _BtnSpeedUp;
    public GUIButtonFastForward _BtnFastForward;
    public GUIButtonPause _BtnPause;
    public DialogTimer _CODialogTimer;
    public DialogFadeInOut _Darken;
    public GUIButtonNewMonster _ButtonNewEnemy;

    /// <summary>
    /// Recomputed on every read from the top-right screen corner, so it follows the current screen
    /// size. Icon layout measures x positions back from its x.
    /// </summary>
    public Vector3 RTWordToScreenPos { get { return _GUICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)); } }
    /// <summary>
    /// Unlike the top-right value, this is computed once in Awake and cached.
    /// </summary>
    public Vector3 LBWordToScreenPos { get { return m_vLBScreenWorldPos; } }

    /// <summary>
    /// Only EvMouseLBBtnPressed checks this flag. IsGuiButtonPressed ignores it.
    /// </summary>
    public bool LockAllGUI
    {
        get { return m_bLockAllGUI; }
        set { m_bLockAllGUI = value; }
    }

    public bool LockBtnSpeedUp
    {
        get { return _BtnSpeedUp.Locked; }
        set { _BtnSpeedUp.Locked = value; }
    }    

    public bool LockBtnPause
    {
        get { return _BtnPause.Locked; }
        set { _BtnPause.Locked = value; }
    }

    /// <summary>
    /// Applies only to icons active at the moment of the call. Icons enabled later keep their own
    /// Locked state.
    /// </summary>
    public bool LockTowers
    {
        set { m_COIconManager.LockTowers = value; }
    }

    /// <summary>
    /// True when Awake found no Level, meaning the stage scene still has to be loaded additively.
    /// Start and Update branch on it.
    /// </summary>
    bool m_bLoadingStage;
    bool m_bDownloadStage;
    bool m_bLockAllGUI;
    /// <summary>
    /// Bottom-left screen corner in world space, filled once in Awake.
    /// </summary>
    Vector3 m_vLBScreenWorldPos;
    GameObject m_GOTextMoney;
    TowerIconManager m_COIconManager = new TowerIconManager();
    /// <summary>
    /// Null on the download path until EvSceneDidLoad starts the additive load. Update is disabled
    /// until then, so it never reads this while null.
    /// </summary>
    AsyncOperation m_AsyncOperation;

    void Awake()
    {
        if (instance != null)
            Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);

        instance = this;

        // The end-game dialog starts inactive. ShowEndGameMenu reactivates it recursively.
        _GODialogEndGame.active = false;

        m_vLBScreenWorldPos = _GUICamera.ScreenToWorldPoint(new Vector3(0, 0, 0));

        // A missing Level means only the GUI scene is present, so the stage named in prefs must
        // still be brought in.
        if (!Level.instance)
        {
            m_bLoadingStage = true;

            m_bDownloadStage = SecurePrefs.GetInt("DownloadStage", 0) == 1;
            if (!m_bDownloadStage)
            {
                // Additive loading keeps this GUI scene alive while the stage loads. The bar
                // starts at 0.2 and Update advances it from there.
                m_AsyncOperation = Application.LoadLevelAdditiveAsync(SecurePrefs.GetString("LoadingStageName", string.Empty));
                GUILoadingScreen2.instance.LoadingProgress = 0.2f;
            }
            else
            {
                StartCoroutine(AssetBundleLoader.LoadScene(SecurePrefs.GetString("LoadingStageName", string.Empty),
                                                            SecurePrefs.GetString("DownloadURL", string.Empty),
                                                            1, 
                                                            EvSceneDidLoad, 
                                                            EvSceneFailLoad,
                                                            null));
                // Update stays off during the bundle download, because m_AsyncOperation is still
                // null. EvSceneDidLoad starts the load and re-enables it.
                enabled = false;
            }            
        }
     
        // Must run before InitGuiForStage, which looks icons up by the tower objects registered
        // here.
        m_COIconManager.InitAllIcons(_TowerIcons);

        // These are static events, so they keep a reference to this instance until OnDestroy
        // removes the handlers.
        GUILoadingScreen2.EvEndFadeOut += EvFadeOutEnd;

        DialogPauseMenu.EventBtnResumePressed += EvDlgPauseBtnResumePressed;
        DialogPauseMenu.EventBtnRestartPressed += EvDlgPauseBtnRestartPressed;
        DialogPauseMenu.EventBtnQuitPressed += EvDlgPauseBtnQuitPressed;
    	DialogEndGame.EventBtnRestartPressed += EvDlgSummaryBtnRestartPressed;   
    }

    // Use this for initialization
    void Start()
    {
        // Shown on both paths. On the loading path it stays up until InitGuiForStage fades it out.
        GUILoadingScreen2.instance.SetVisible();
        if (!m_bLoadingStage)
        {
            StartCoroutine(InitGuiForStage());            
            // No loading to poll, so Update is switched off at once.
            enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_bLoadingStage)
        {
            if (!m_AsyncOperation.isDone)
            {
                // Adds 0.05 per frame but never reaches 1.0. Starting at 0.2, the bar climbs to
                // about 0.95 and holds there until InitGuiForStage sets it to exactly 1.0.
                if ((GUILoadingScreen2.instance.LoadingProgress + 0.05f) < 1.0f)
                    GUILoadingScreen2.instance.LoadingProgress += 0.05f;
            }
            else
            {
                // The stage is now loaded, so Level.instance exists for InitGuiForStage. Disabling
                // stops this from running twice.
                StartCoroutine(InitGuiForStage());
                enabled = false;
            }
        }
        else
        {
            enabled = false;
        }
    }

    /// <summary>
    /// Draws, in the editor only, a 320 by 480 rectangle centred on this object.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.position + new Vector3(-160.0f, -240.0f, 0.0f), transform.position + new Vector3(-160.0f, 240.0f, 0.0f));
        Gizmos.DrawLine(transform.position + new Vector3(-160.0f, -240.0f, 0.0f), transform.position + new Vector3(160.0f, -240.0f , 0.0f));

        Gizmos.DrawLine(transform.position + new Vector3(160.0f, 240.0f, 0.0f), transform.position + new Vector3(160.0f, -240.0f, 0.0f));
        Gizmos.DrawLine(transform.position + new Vector3(160.0f, 240.0f, 0.0f), transform.position + new Vector3(-160.0f, 240.0f, 0.0f));
    }

    /// <summary>
    /// Runs as a coroutine so it can wait frame by frame for a saved game to become loadable. It
    /// ends by fading out the loading screen, and EvFadeOutEnd then notifies the Level.
    /// </summary>
    public IEnumerator InitGuiForStage()
    {
        // The Level's tower references are swapped for the matching dictionary keys, matched by
        // name. Without this swap, AddBasicIcon's dictionary indexer would throw for towers that
        // are equal by name but are different objects.
        m_COIconManager.SynchroAvailableTowers();
        for (int nIndex = 0; nIndex < Level.instance.m_tAvailableTowers.Length; ++nIndex)
        {
            m_COIconManager.AddBasicIcon(Level.instance.m_tAvailableTowers[nIndex]);
        }

        m_COIconManager.InitIconsPos();

        HideEndGameMenu();
        ShowPauseMenu(false);

        GUIMenuTowerBrain.instance.InitMenu();

        int nIsGameSaved = SecurePrefs.GetInt("IsSaveGame", 0);

        if (nIsGameSaved == 1)
        {
            // Polls once per frame. If CanLoadGame never returns true, the loading screen is never
            // faded out.
            while (!Level.instance.CanLoadGame())
                yield return null;

            Level.instance.LoadGame();
        }

        GUILoadingScreen2.instance.LoadingProgress = 1.0f;
        GUILoadingScreen2.instance.ActivateFadeOut();

        yield return null;
    }

    /// <summary>
    /// While the loading screen is enabled, every call reports a press, so game input is swallowed.
    /// Otherwise only a left-button press this frame is tested.
    /// </summary>
    public bool IsGuiButtonPressed()
    {
        if (GUILoadingScreen2.instance.enabled)
            return true;
        else if (Input.GetMouseButtonDown(0))
            return CheckRayHit(Input.mousePosition);
        else 
            return false;
    }

    //
    // methods to manage gui ....
    //

    public void ShowPauseMenu(bool bVisible)
    {
        // The pause button is hidden while the pause dialog is up and shown again when it closes,
        // so the two never appear together.
        if (bVisible)
        {
            _DialogManager.ShowDialog(_GODialogPause.name);
            _GOBtnPause.SendMessage("HideButton");
        }
        else
        {
            _DialogManager.HideDialog(_GODialogPause.name);
            _GOBtnPause.SendMessage("ShowButton");
        }
    }

    public void ShowDialogTutorial(bool bVisible, MenuHelp.EUnlockHelp eEventId)
    {
        if (bVisible)
        {
            _DialogManager.ShowDialog(_GODialogTutorial.name);
            // The tutorial content is set after the dialog manager shows the dialog.
            _GODialogTutorial.SetTutorialVisible(eEventId, bVisible);
        }
        else
        {
            _DialogManager.HideDialog(_GODialogTutorial.name);
        }
    }

    public void ShowDialogTimer(bool bVisible)
    {
        if (bVisible)
        {
            _DialogManager.ShowDialog(_CODialogTimer.name);
        }
        else
        {
            _DialogManager.HideDialog(_CODialogTimer.name);
        }
    }

    public void ShowButtonNewEnemy(bool bVisible, MenuHelp.EUnlockHelp eID)
    {
        _ButtonNewEnemy.UnlockID = eID;
        // The unlock ID is assigned before visibility changes, so the button already holds the new
        // ID when it appears.
        _ButtonNewEnemy.Visible = bVisible;
    }

    public void ShowDialogConfirm(bool bVisible, DialogConfirm.EType eType)
    {
        if (bVisible)
        {
            _DialogManager.ShowDialog(_CODialogConfirm.name);
            _CODialogConfirm.InitText(eType);
        }
        else
        {
            _DialogManager.HideDialog(_CODialogConfirm.name);
        }
    }

    public void SetTutorialVisible(MenuHelp.EUnlockHelp eEventId, bool bVisible)
    {
        _GODialogTutorial.SetTutorialVisible(eEventId, bVisible);
    }

    public bool IsPauseMenuVisible()
    {
        return _GODialogPause.Visible;
    }

    public bool IsDialogConfirmVisible()
    {
        return _CODialogConfirm.Visible;
    }

    public void ShowEndGameMenu()
    {
        // Reactivated recursively before the dialog manager shows it, because Awake and
        // HideEndGameMenu leave it inactive.
        _GODialogEndGame.SetActiveRecursively(true);

        _DialogManager.ShowDialog(_GODialogEndGame.name);

        _Darken.Visible = true;
    }

    public void HideEndGameMenu()
    {
        _DialogManager.HideDialog(_GODialogEndGame.name);

        // Hidden through the dialog manager first, then deactivated with all children.
        _GODialogEndGame.SetActiveRecursively(false);

        _GOBtnPause.SendMessage("ShowButton");

        _Darken.Visible = false;
    }

    public void ShowDialogGeneral(bool bVisible, string strText, DialogGeneral.EMessageType eMsgType)
    {
        if (bVisible)
        {
            _DialogManager.ShowDialog(_CODialogGeneral.name);
            _CODialogGeneral.SetText(strText, eMsgType);
        }
        else
        {
            // The text is still applied on hide. HideDialogGeneral passes the current text back,
            // so only the message type changes, to NONE.
            _CODialogGeneral.SetText(strText, eMsgType);
            _DialogManager.HideDialog(_CODialogGeneral.name);
        }
    }

    public void HideDialogGeneral()
    {
        ShowDialogGeneral(false, _CODialogGeneral.GetText(), DialogGeneral.EMessageType.NONE);
    }

    public bool IsEndGameMenuVisible()
    {
        return _CODialogEndGame.IsVisible;
    }

    public void SaveGame()
    {
        m_COIconManager.Save();
    }

    /// <summary>
    /// Acts as a toggle. With the pause dialog open it resumes, and otherwise it clicks the pause
    /// button, which is expected to open the pause dialog.
    /// </summary>
    public void SimulateBackPressed()
    {
        if (_GODialogPause.Visible)
        {
            _GODialogPause.EvButtonResume();
        }
        else
        {
            _BtnPause.EvClick();
        }
    }

    public void Load()
    {
        m_COIconManager.Load();
    }

    public GameObject GetTowerPrefab(string strTowerName)
    {
        return m_COIconManager.GetTowerPrefab(strTowerName);
    }

    //----

    bool CheckRayHit(Vector3 vTouchPos)
    {
        bool bHaveHit = false;
        if (_DialogManager.NumOpenedDialogs != 0 && _DialogManager.EvMouseButtonDown(vTouchPos))
        {
            return true;
        }

        // Uses the second entry of Camera.allCameras, not _GUICamera. Its ray starts at depth 0 of
        // the touch point.
        Ray coRay = Camera.allCameras[1].ScreenPointToRay(new Vector3(vTouchPos.x, vTouchPos.y, 0));       
        // Mask 256 is 1 << 8, so only colliders on layer 8 are hit.
        RaycastHit[] tRescastAll = Physics.RaycastAll(coRay, Mathf.Infinity, 256);
        for (int nCounter = 0; nCounter < tRescastAll.Length; ++nCounter)
        {
            RaycastHit raycastHit = tRescastAll[nCounter];
            if (raycastHit.collider.gameObject.active && raycastHit.collider.gameObject.tag == "GUIButton")
            {
				raycastHit.collider.gameObject.SendMessage("EvClick");
                bHaveHit = true;
            }
        }
        return bHaveHit;
    }

    //------- 
    // Delegates

    void EvSceneDidLoad(AssetBundle coBundle, string strName)
    {
        m_AsyncOperation = Application.LoadLevelAdditiveAsync(SecurePrefs.GetString("LoadingStageName", string.Empty));
        GUILoadingScreen2.instance.LoadingProgress = 0.2f;
        enabled = true;
    }

    void EvSceneFailLoad(string strError)
    {
        GUILoadingScreen2.instance.EnableError(strError);
    }

    void EvBundleDidLoad(AssetBundle coBundle, string strName)
    {
        StartCoroutine(AssetBundleLoader.LoadScene(SecurePrefs.GetString("LoadingStageName", string.Empty),
                                            SecurePrefs.GetString("DownloadURL", string.Empty),
                                            1,
                                            EvSceneDidLoad,
                                            EvSceneFailLoad,
                                            null));
    }

    void EvBundleFailLoad(string strError)
    {
        GUILoadingScreen2.instance.EnableError(strError);
    }

    public void EvDlgPauseBtnResumePressed()
    {
        ShowPauseMenu(false);
    }

    public void EvDlgPauseBtnRestartPressed()
    {
        ShowPauseMenu(false);
        EvRestartStage();
    }

    public void EvDlgSummaryBtnRestartPressed()
    {
        HideEndGameMenu();
        EvRestartStage();
    }

    public void EvDlgPauseBtnQuitPressed()
    {
        HideEndGameMenu();
        // The saved-game flag is cleared and the next stage name is set before the fade-in starts.
        SecurePrefs.SetInt("IsSaveGame", 0);
        SecurePrefs.SetString("LoadingStageName", "Planeta");
        GUILoadingScreen2.instance.ActivateFadeIn();
    }

    void EvFadeOutEnd()
    {
        Level.instance.EvLoadingScreenFadeOutEnd();
    }

    public bool EvMouseLBBtnPressed(int nTouchIndex)
    {
        if (!m_bLockAllGUI)
        {
            return CheckRayHit(Input.mousePosition);
        }
        else
            return false;
    }

    public void EvRestartStage()
    {
        // The icon row is always reset. The tower menu and stage reset run only when a TowerBrain
        // exists.
        m_COIconManager.Restart();
        if (TowerBrain.instance != null)
        {
            GUIMenuTowerBrain.instance.HideMenu();
            GUIMenuTowerBrain.instance.Restart();
            TowerBrain.instance.RestartStage();
        }
    }

    /// <summary>
    /// Activates the icons.
    /// </summary>
    public void UnlockTower(GameObject goTower)
    {
        // Puts the tower's icon back in the row, or appends it at the right end if it is not
        // there, and slides the other icons left.
        m_COIconManager.EnableIcon(goTower);
    }

    /// <summary>
    /// Locks the icon.
    /// </summary>
    public void LockTower(GameObject goTower, bool bLock)
    {
        m_COIconManager.LockTower(goTower, bLock);
    }

    public void BounceTower(GameObject goTower, bool bBounce)
    {
        m_COIconManager.BounceTower(goTower, bBounce);
    }

    /// <summary>
    /// Removes this tower's icon from the visible row by name. EvSellTowerDropCoin adds it back.
    /// </summary>
    public void EvBuyTowerDropCoin()
    {
        m_COIconManager.DisableIcon("Tower Drop Coins");
    }

    public void EvSellTowerDropCoin()
    {
        m_COIconManager.EnableIcon("Tower Drop Coins");
    }

    public List<GUITowerButton> GetActiveTowers()
    {
        return m_COIconManager.GetActiveTowers();
    }

    public GameObject GetActiveTower(string strTowerName)
    {
        return m_COIconManager.GetActiveTower(strTowerName);
    }

    /// <summary>
    /// Removes every handler added in Awake, so the static events no longer call a destroyed
    /// instance.
    /// </summary>
    void OnDestroy()
    {
        GUILoadingScreen2.EvEndFadeOut -= EvFadeOutEnd;

        DialogPauseMenu.EventBtnResumePressed -= EvDlgPauseBtnResumePressed;
        DialogPauseMenu.EventBtnRestartPressed -= EvDlgPauseBtnRestartPressed;
        DialogPauseMenu.EventBtnQuitPressed -= EvDlgPauseBtnQuitPressed;
    	DialogEndGame.EventBtnRestartPressed -= EvDlgSummaryBtnRestartPressed;
    }

    void OnApplicationQuit()
    {
        AssetBundleLoader.UnloadAll();
    }

    //--------------PRIVATE-CLASS-----------------

    private class TowerIconManager
    {
        public TowerIconManager() { }

        public bool LockTowers
        {
            set
            {
                for (int i = 0; i < m_vActiveIcons.Count; ++i)
                    m_vActiveIcons[i].Locked = value;
            }
        }

        /// <summary>
        /// Matches by tower name and changes only the first match. It does nothing if the tower's
        /// icon is not visible.
        /// </summary>
        public void LockTower(GameObject goTower, bool bLock)
        {
            for (int nIndex = 0; nIndex < m_vActiveIcons.Count; ++nIndex)
            {
                if (m_vActiveIcons[nIndex].AvailableTower.name == goTower.name)
                {
                    m_vActiveIcons[nIndex].Locked = bLock;
                    break;
                }
            }
        }

        public void BounceTower(GameObject goTower, bool bBounce)
        {
            for (int nIndex = 0; nIndex < m_vActiveIcons.Count; ++nIndex)
            {
                if (m_vActiveIcons[nIndex].AvailableTower.name == goTower.name)
                {
                    m_vActiveIcons[nIndex].EnableBounce = bBounce;
                    break;
                }
            }
        }

        /// <summary>
        /// Every child must carry a GUITowerButton. Two icons with the same AvailableTower would
        /// make Dictionary.Add throw. All icons start inactive until InitIconsPos or EnableIcon
        /// activates them.
        /// </summary>
        public void InitAllIcons(GameObject goPatrentAllIcons)
        {
            GUITowerButton coIcon;
            for (int nCounter = 0; nCounter <goPatrentAllIcons.transform.childCount; ++nCounter)
            {
                coIcon = goPatrentAllIcons.transform.GetChild(nCounter).GetComponent<GUITowerButton>();
                coIcon.gameObject.SetActiveRecursively(false);
                m_vAllIcons.Add(coIcon.AvailableTower, coIcon);
            }
        }

        public List<GUITowerButton> GetActiveTowers()
        {
            return m_vActiveIcons;
        }

        /// <summary>
        /// Searches all registered icons, not only visible ones. It returns the first tower with
        /// that name, or null.
        /// </summary>
        public GameObject GetActiveTower(string strTowerName)
        {
            Dictionary<GameObject, GUITowerButton>.Enumerator coEnumerator = m_vAllIcons.GetEnumerator();
            while (coEnumerator.MoveNext())
            {
                if (coEnumerator.Current.Value.AvailableTower.name == strTowerName)
                    return coEnumerator.Current.Value.AvailableTower;
            }
            return null;
        }

        /// <summary>
        /// Same search as GetActiveTower, but logs an error before returning null.
        /// </summary>
        public GameObject GetTowerPrefab(string strTowerName)
        {
            Dictionary<GameObject, GUITowerButton>.Enumerator coEnumerator = m_vAllIcons.GetEnumerator();
            while (coEnumerator.MoveNext())
            {
                if (coEnumerator.Current.Value.AvailableTower.name == strTowerName)
                    return coEnumerator.Current.Value.AvailableTower;
            }
            Debug.LogError("Nie znaleziono wiezy o podanej nazwie = " + strTowerName);
            return null;
        }

        /// <summary>
        /// Replaces each Level tower entry with the dictionary key that has the same name. Entries
        /// with no match are left unchanged.
        /// </summary>
        public void SynchroAvailableTowers()
        {
            for (int i = 0; i < Level.instance.m_tAvailableTowers.Length; ++i)
            {
                Dictionary<GameObject, GUITowerButton>.Enumerator coEnumerator = m_vAllIcons.GetEnumerator();
                while (coEnumerator.MoveNext())
                {
                    if (coEnumerator.Current.Key.name == Level.instance.m_tAvailableTowers[i].name)
                    {
                        Level.instance.m_tAvailableTowers[i] = coEnumerator.Current.Key;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException if goIcon is not a key, which is why SynchroAvailableTowers
        /// runs first. The icon joins both the starting set and the visible list.
        /// </summary>
        public void AddBasicIcon(GameObject goIcon)
        {
            m_vBasicIcons.Add(m_vAllIcons[goIcon]);
            m_vActiveIcons.Add(m_vAllIcons[goIcon]);
        }

        /// <summary>
        /// Activates each visible icon and sets only its x, keeping y and z.
        /// </summary>
        public void InitIconsPos()
        {
            for (int nIndex = 0; nIndex < m_vActiveIcons.Count; ++nIndex)
            {
                GUITowerButton coIcon = m_vActiveIcons[nIndex];
                coIcon.gameObject.SetActiveRecursively(true);
                coIcon.SetVisible(true, false);
                coIcon.SetEnabledTower(true);

                Vector3 vPos = new Vector3();
                vPos = coIcon.transform.position;
                vPos.x = GUICamera.instance.RTWordToScreenPos.x - (m_vActiveIcons.Count * ICON_SIZE) + (nIndex * ICON_SIZE) - ICON_OFFSET_FROM_RIGHT;
                coIcon.transform.position = vPos;
            }
        }

        public void DisableIcon(GameObject goIcon)
        {
            // The dictionary indexer throws for an unregistered tower, and it is indexed before
            // the -1 check.
            int nItemIndex = m_vActiveIcons.IndexOf(m_vAllIcons[goIcon], 0, m_vActiveIcons.Count);

            if (nItemIndex == -1)
                return;

            GUITowerButton coIcon = m_vActiveIcons[nItemIndex];
            coIcon.SetEnabledTower(false);

            FadeInOutTowerIcon[] tFadeTowerIcons = coIcon.gameObject.GetComponentsInChildren<FadeInOutTowerIcon>();
            for (int nFadeTower = 0; nFadeTower < tFadeTowerIcons.Length; ++nFadeTower)
                tFadeTowerIcons[nFadeTower].StartFadeOut();
            m_vActiveIcons.RemoveAt(nItemIndex);
            // Only icons left of the removed one are moved. With n now one smaller, icon k after
            // the gap moves to index k-1 and lands at the same x: RT.x - (n-1)*50 + (k-1)*50 - 10
            // equals its old x. Icons on the left slide right by 50.
            for (int nCounter = 0; nCounter < nItemIndex; ++nCounter)
            {
                coIcon = m_vActiveIcons[nCounter];
                Vector3 vPosFrom = coIcon.transform.position;
                Vector3 vPosTo = vPosFrom;
                vPosTo.x = GUICamera.instance.RTWordToScreenPos.x - (m_vActiveIcons.Count * ICON_SIZE) + (nCounter * ICON_SIZE) - ICON_OFFSET_FROM_RIGHT;

                MoveObjFromTo coMoveTo = coIcon.gameObject.GetComponentInChildren<MoveObjFromTo>();
                coMoveTo.SetFromTo(vPosFrom, vPosTo);
                coMoveTo.MoveForward();
            }
        }

        /// <summary>
        /// Matches by name among visible icons only, so a hidden tower is ignored.
        /// </summary>
        public void DisableIcon(string strGameObjTowerName)
        {
            for (int nIndex = 0; nIndex < m_vActiveIcons.Count; ++nIndex)
            {
                if (m_vActiveIcons[nIndex].AvailableTower.name == strGameObjTowerName)
                {
                    DisableIcon(m_vActiveIcons[nIndex].AvailableTower);
                    return;
                }
            }
        }

        public void EnableIcon(string strGameObjTowerName)
        {
            Dictionary<GameObject, GUITowerButton>.Enumerator coEnumerator = m_vAllIcons.GetEnumerator();
            while (coEnumerator.MoveNext())
            {
                if (coEnumerator.Current.Value.AvailableTower.name == strGameObjTowerName)
                {
                    EnableIcon(coEnumerator.Current.Value.AvailableTower);
                    return;
                }
            }                        
        }

        /// <summary>
        /// A tower not yet visible is appended at the right end. With 3 icons visible, the new
        /// fourth one lands at RT.x - 200 + 150 - 10 = RT.x - 60, the old rightmost slot. It is
        /// placed there at once, while the earlier icons slide 50 to the left.
        /// </summary>
        public void EnableIcon(GameObject goIcon)
        {
            int nItemIndex = m_vActiveIcons.IndexOf(m_vAllIcons[goIcon], 0, m_vActiveIcons.Count);

            if (nItemIndex == -1)
            {
                m_vActiveIcons.Add(m_vAllIcons[goIcon]);
                nItemIndex = m_vActiveIcons.Count - 1;
            }

            GUITowerButton coIcon = m_vActiveIcons[nItemIndex];
            coIcon.gameObject.SetActiveRecursively(true);
            coIcon.SetEnabledTower(true);
            Vector3 vPos = coIcon.transform.position;
            vPos.x = GUICamera.instance.RTWordToScreenPos.x - (m_vActiveIcons.Count * ICON_SIZE) + (nItemIndex * ICON_SIZE) - ICON_OFFSET_FROM_RIGHT;
            coIcon.transform.position = vPos;

            FadeInOutTowerIcon[] tFadeTowerIcons = coIcon.gameObject.GetComponentsInChildren<FadeInOutTowerIcon>();
            for (int nFadeTower = 0; nFadeTower < tFadeTowerIcons.Length; ++nFadeTower )
                tFadeTowerIcons[nFadeTower].StartFadeIn();

            // Every icon except the last is moved to its slot for the new count.
            for (int nCounter = 0; nCounter < m_vActiveIcons.Count - 1; ++nCounter)
            {
                coIcon = m_vActiveIcons[nCounter];
                Vector3 vPosFrom = coIcon.transform.position;
                Vector3 vPosTo = vPosFrom;
                vPosTo.x = GUICamera.instance.RTWordToScreenPos.x - (m_vActiveIcons.Count * ICON_SIZE) + (nCounter * ICON_SIZE) - ICON_OFFSET_FROM_RIGHT;

                MoveObjFromTo coMoveTo = coIcon.gameObject.GetComponentInChildren<MoveObjFromTo>();
                coMoveTo.SetFromTo(vPosFrom, vPosTo);
                coMoveTo.MoveForward();
            }
        }

        /// <summary>
        /// Enabled fade components are restored through ShowObj and any slide is stopped. Each icon
        /// is then deactivated, and the row is rebuilt from the starting set.
        /// </summary>
        public void Restart()
        {
            for (int nIndex = 0; nIndex < m_vActiveIcons.Count; ++nIndex)
            {
                FadeInOutTowerIcon[] tFadeTowerIcons = m_vActiveIcons[nIndex].gameObject.GetComponentsInChildren<FadeInOutTowerIcon>();
                for (int nFadeTower = 0; nFadeTower < tFadeTowerIcons.Length; ++nFadeTower)
                    if (tFadeTowerIcons[nFadeTower].enabled)
                    {
                        tFadeTowerIcons[nFadeTower].ShowObj();
                    }

                m_vActiveIcons[nIndex].gameObject.GetComponentInChildren<MoveObjFromTo>().enabled = false;
                m_vActiveIcons[nIndex].gameObject.SetActiveRecursively(false);
            }

            m_vActiveIcons.Clear();
            for (int nIndex = 0; nIndex < m_vBasicIcons.Count; ++nIndex)
            {
                m_vActiveIcons.Add(m_vBasicIcons[nIndex]);
            }

            InitIconsPos();
        }

        /// <summary>
        /// Saves only icons not in the starting set, under keys ActiTower0, ActiTower1 and so on,
        /// by object name. For example, with visible [A, B, C, X] and starting set [A, B, C], only
        /// ActiTower0 = X is written, and NumActiTowers becomes 1.
        /// </summary>
        public void Save()
        {
            int nSavedCounter = 0;
            for (int nIndex = 0; nIndex < m_vActiveIcons.Count; ++nIndex)
            {
                if (!m_vBasicIcons.Contains(m_vActiveIcons[nIndex]))
                {
                    SecurePrefs.SetString("ActiTower" + nSavedCounter.ToString(), m_vActiveIcons[nIndex].gameObject.name);
                    ++nSavedCounter;
                }
            }
            SecurePrefs.SetInt("NumActiTowers", nSavedCounter);
        }

        /// <summary>
        /// Appends matched icons after those already visible. They follow dictionary order, not the
        /// saved order. Each saved name is removed once matched, so a name matches only one icon.
        /// </summary>
        public void Load()
        {
            int nNumActTower = SecurePrefs.GetInt("NumActiTowers", 0);

            if (nNumActTower > 0)
            {
                List<string> vLoadActives = new List<string>();
                for (int nIndex = 0; nIndex < nNumActTower; ++nIndex)
                {
                    vLoadActives.Add(SecurePrefs.GetString("ActiTower" + nIndex.ToString(), string.Empty));
                }

                Dictionary<GameObject, GUITowerButton>.Enumerator coEnumerator = m_vAllIcons.GetEnumerator();
                while (coEnumerator.MoveNext())
                {
                    for (int nCounter = 0; nCounter < vLoadActives.Count; ++nCounter)
                    {
                        // Compares with the component's name, which Unity takes from its game
                        // object, matching what Save wrote.
                        if (vLoadActives[nCounter] == coEnumerator.Current.Value.name)
                        {
                            m_vActiveIcons.Add(coEnumerator.Current.Value);
                            vLoadActives.RemoveAt(nCounter);
                            break;
                        }
                    }
                }

                InitIconsPos();
            }
        }

        /// <summary>
        /// Filled once by InitAllIcons. It holds every icon, whether visible or not.
        /// </summary>
        private Dictionary<GameObject, GUITowerButton> m_vAllIcons = new Dictionary<GameObject, GUITowerButton>();
        /// <summary>
        /// The stage's starting icons. Restart returns the row to this set, and Save skips these.
        /// </summary>
        private List<GUITowerButton> m_vBasicIcons = new List<GUITowerButton>();
        /// <summary>
        /// The visible row, left to right. List index sets each icon's x position.
        /// </summary>
        private List<GUITowerButton> m_vActiveIcons = new List<GUITowerButton>();
    }
}
