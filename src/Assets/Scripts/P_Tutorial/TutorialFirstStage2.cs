/*
 * Runs a scripted tutorial level as a state machine that moves forward only on game events. Awake
 * subscribes handlers to static events, and each handler checks m_eCurrentState before it acts.
 * Most steps page through one TutorialData entry's _ThingsToDo strings: each end of a general
 * dialog message reaches EvEndMessageShow, which routes to a per-state method that increments
 * m_nInitTutPage, shows the next string, and when the strings run out switches state and resets
 * the page to 0. Player actions such as dropping, selling or upgrading towers, pressing coins and
 * killing monsters also move the flow, while tower locks, button locks and WaitEmitingMonsters
 * calls gate what the player can do.
 */
using UnityEngine;

public class TutorialFirstStage2 : TTutorial
{

    /// <summary>
    /// Multiplies Time.deltaTime when m_fBlinkTimer advances; zero or a negative value turns
    /// blinking off in both UpdateBlik overloads.
    /// </summary>
    public float        _BlinkSpeed;
    /// <summary>
    /// Template handed to AddTextToTowerPlace, placed at _TextOffset on whichever tower place the
    /// current step asks the player to build on.
    /// </summary>
    public GameObject   _TowerPlaceText;
    public Vector3      _TextOffset;

    public GameObject   _AnimPlaceTower;
    public GameObject   _AnimPressTower;
    public GameObject   _AnimPressCoin;
    public GameObject   _AnimHealthpool;
    public GameObject   _AnimPause;
    /// <summary>
    /// Added to the gems pool position to place the two clones of _AnimHealthpool, one for the
    /// intro and one for the coin step.
    /// </summary>
    public Vector3      _AnimOffsetGemsPool;
    public Vector3      _AnimOffsetCoinsHealthPool;

    /// <summary>
    /// Tower buttons in GUICamera that the steps lock, unlock and bounce; RestartStage returns all
    /// three to unlocked and not bouncing.
    /// </summary>
    public GameObject   _TowerRBToUnlock;
    public GameObject   _TowerRToUnlock;
    public GameObject   _TowerBToUnlock;

    /// <summary>
    /// 1RB serves the first build and later the blue tower, 2RB the second build, and R the third
    /// build; Update blinks the one the current state names.
    /// </summary>
    public TowerPlace   _TowerPlaceFor1RB;
    public TowerPlace   _TowerPlaceFor2RB;
    public TowerPlace   _TowerPlaceForR;

    /// <summary>
    /// Indexed by tutorial step, not by EState value: 0 intro and first build, 1 coins, 2 second
    /// build, 3 new monster icon, 4 third build, 5 sell and blue tower, 6 upgrade, 7 ending. The
    /// handlers read index 7, so the array needs at least eight entries.
    /// </summary>
    public TutorialData[] _TutorialData;

    /// <summary>
    /// Shared by both UpdateBlik overloads and reset only in RestartStage, so a newly blinking
    /// place starts at whatever phase the previous one reached.
    /// </summary>
    private float       m_fBlinkTimer;

    private GameObject  m_GOAnimPlaceTower;
    private GameObject  m_GOAnimOverHealthPool;
    private GameObject  m_GOAnimCoinsHealthPool;
    private GameObject  m_GOAnimPause;

    /// <summary>
    /// Blend colour whose alpha is animated and pushed to tower places by ref; EvDropTower and
    /// RestartStage put its alpha back to 1.
    /// </summary>
    private Color       m_COColor = new Color( 1f, 1f, 1f, 1f );
    private Color       m_COTextColor = new Color( 1f, 1f, 1f, 1f );

    /// <summary>
    /// Tower that the sell and upgrade steps point the player at. It is set on the drop in
    /// WAIT_FOR_RB1 and replaced on the drop in BUILD_BLUE_TOWER, and those later steps dereference
    /// it without a null check.
    /// </summary>
    private Tower       m_COFirstTower;

    /// <summary>
    /// Page index into the current step's _ThingsToDo. EvMonsterKilled sets it to 2 and
    /// EvTowerUpgraded sets it to 7, and the next message end checks for those values.
    /// </summary>
    private int         m_nInitTutPage;

    /// <summary>
    /// Rises on every created coin and falls on every pressed coin in any state, and only
    /// RestartStage clears it. For example, two coins created and then both pressed while
    /// COLLECT_COINS is on page 1 bring it to 0, and that triggers the page 1 message.
    /// </summary>
    private int         m_nNumCreatedCoins;

    /// <summary>
    /// Read only by the parameterless UpdateBlik; once that method finishes its fade it stays false
    /// until RestartStage.
    /// </summary>
    private bool        m_bEnableBlinking = true;

    private EState      m_eCurrentState;

    [System.Serializable]
    public class TutorialData
    {
        public string    _Name;

        public string[]  _ThingsToDo;
        public string    _ToDoHurry;
        public string    _ToDoFail;
        public string    _ToDoSuccess;

        public float     _MaxTimeToDo;

        [HideInInspector]
        public float     m_fTimer;
        [HideInInspector]
        public bool      m_bDone;
    }

    /// <summary>
    /// Each handler compares the current value before it acts, so an event that arrives in any
    /// other state is ignored. The field starts at INTRO because that is the enum's zero value.
    /// </summary>
    private enum EState
    {
//--- DON'T CHANGE THE ORDER, ITS IN USE!!! --------
        INTRO,                  // 0
        WAIT_FOR_RB1,           // 1
        COLLECT_COINS,          // 2
        WAIT_FOR_RB2,           // 3
        ICON_NEW_MONSTER,       // 4
        WAIT_FOR_R,             // 5
        WAIT_FOR_BLUE,          // 6
        SELL_TOWER,             // 7
        BUILD_BLUE_TOWER,       // 8
        ELE_6_BUY_UPGRADE,      // 9
        ELE_7_THE_END,          // 10
    }

    // Use this for initialization
    public override void Awake()
    {
        // These are static events, so every subscription here has a matching removal in OnDestroy.
        // A new subscription needs one too, or the static event keeps calling into a destroyed
        // component.
        Coin.EventCoinPressed               += EvClickCoin ;
        CoinsManager.EventCoinCreated       += EvCreateCoin;
        GameStatus.EventTowerDropped        += EvDropTower;
        GameStatus.EventTowerMenuShowed     += EvShowTowerMenu;
        GameStatus.EventCameraZoomOutEnded  += EvCameraZoomOutEnd;
        GameStatus.EventWaveActivated       += EvWaveActivated;
        GameStatus.EventGameEnded           += EvGameEnded;
        GameStatus.EventWaveDestroid        += EvWaveDestroid;
        GameStatus.EventMonsterKilled       += EvMonsterKilled;
        GameStatus.EventTowerSold           += EvTowerSold;
        Tower.EventTowerUpgrade             += EvTowerUpgraded;
        DialogGeneral.EventMessageEndShow   += EvEndMessageShow;
        DialogTutorial.EventDialogEndHidng  += EvDialogTutorialEndHide;
        TowerPlaceManager.EventEndPopUpTowerPlaces += EvEndTowerPlacesPopUp;
        Wave.EventWaveStartedEmiting        += EvWaveStartedEmitting;
        Level.EventGameRestart              += RestartStage;

        // The scene object only serves as a template: it is deactivated here, and
        // CreateAnimPlaceTower shows a clone of it instead.
        _AnimPlaceTower.active = false;
    }

    public override void Start()
    {
        // AutoEnablePopUp is turned off so the tower places pop up only when intro page 5 calls
        // ActivatePopUp.
        Level.instance.IsBonusStage = true;
        TowerPlaceManager.instance.AutoEnablePopUp = false;
    }

    // Update is called once per frame
    public override void Update()
    {
        // At most one place blinks per frame, because the first matching branch wins. The first
        // two branches stop once their place is no longer free, but WAIT_FOR_R keeps blinking
        // _TowerPlaceForR whether or not it is free.
        if( ( m_eCurrentState == EState.WAIT_FOR_RB1 || m_eCurrentState == EState.BUILD_BLUE_TOWER ) && _TowerPlaceFor1RB.IsFree )
        {
            UpdateBlik( _TowerPlaceFor1RB );
        }
        else
        if( m_eCurrentState == EState.WAIT_FOR_RB2 && _TowerPlaceFor2RB.IsFree )
        {
            UpdateBlik( _TowerPlaceFor2RB );
        }
        else
        if( m_eCurrentState == EState.WAIT_FOR_R )
        {
            UpdateBlik( _TowerPlaceForR );
        }
    }

    /// <summary>
    /// Subscribed to Level.EventGameRestart, so the same instance carries on after a restart.
    /// Anything a step changes (a lock, a text, an animation clone, the state or the page) needs a
    /// matching reset here.
    /// </summary>
    public override void RestartStage()
    {
        m_bEnableBlinking = true;

        m_COColor.a         = 1f;
        m_COTextColor.a     = 1f;
        m_fBlinkTimer       = 0.0f;
        m_eCurrentState     = EState.INTRO;
        m_nInitTutPage      = 0;
        m_nNumCreatedCoins  = 0;

        // Alpha is set to 1 before this push, so every place starts fully opaque instead of at the
        // last blink value.
        TowerPlaceManager.instance.SetBlendToAllPlaces( ref m_COColor );

        GUICamera.instance.ShowButtonNewEnemy( false, MenuHelp.EUnlockHelp.HELP_UNLOCK_NOTHING );

        m_COFirstTower = null;

        // Clears the per-step timer and done flag of every TutorialData entry.
        for( int i = 0; i < _TutorialData.Length; ++i )
        {
            _TutorialData[i].m_fTimer = 0.0f;
            _TutorialData[i].m_bDone  = false;
        }

        _TowerPlaceFor2RB.RemoveText();
        _TowerPlaceFor1RB.RemoveText();
        _TowerPlaceForR.RemoveText();

        GUICamera.instance.LockTower( _TowerRBToUnlock, false );
        GUICamera.instance.LockTower( _TowerRToUnlock, false );
        GUICamera.instance.LockTower( _TowerBToUnlock, false );

        GUICamera.instance.BounceTower( _TowerRBToUnlock, false );
        GUICamera.instance.BounceTower( _TowerRToUnlock, false );
        GUICamera.instance.BounceTower( _TowerBToUnlock, false );

        GUIButtonUpgrade.instance.Locked = false;
        GuiButtonSell   .instance.Locked = false;
        // The tower select menu stays locked until SELL_TOWER page 4 or ELE_6_BUY_UPGRADE page 2
        // unlocks it for the single tower those steps point at.
        GUIMenuTowerSelect.instance.Locked = true;

        TowerPlaceManager.instance.Init();

        DestroyAnimPlaceTower();
        DestroyAnimCoinsHealthpool();
        DestroyAnimOverHealthpool();
        DestroyAnimPause();
    }

    /// <summary>
    /// While no tower exists, the alpha of all places follows the same |cos| blink as the other
    /// overload. Once a tower exists, place alpha rises and text alpha falls at 2 per second, so
    /// from 0 each one finishes within half a second. When both have reached their ends, the texts
    /// are hidden and blinking stops.
    /// </summary>
    private void UpdateBlik()
    {
        if( _BlinkSpeed > 0.0f && m_bEnableBlinking )
        {
            if( TowerManager.instance.NumTowers == 0 )
            {
                m_fBlinkTimer += Time.deltaTime * _BlinkSpeed;

                m_COColor.a = Mathf.Abs( Mathf.Cos( m_fBlinkTimer ) );

                TowerPlaceManager.instance.SetBlendToAllPlaces( ref m_COColor );
            }
            else
            {
                if( m_COColor.a < 1f )
                {
                    // Clamped at 1 so that the finishing test below can become true.
                    m_COColor.a += Time.deltaTime * 2;

                    if( m_COColor.a >= 1f )
                    {
                        m_COColor.a = 1f;
                    }

                    TowerPlaceManager.instance.SetBlendToAllPlaces( ref m_COColor );
                }
                
                if( m_COTextColor.a > 0f )
                {
                    m_COTextColor.a -= Time.deltaTime * 2;

                    if( m_COTextColor.a <= 0f )
                    {
                        m_COTextColor.a = 0f;
                    }

                    TowerPlaceManager.instance.SetBlendToAllTextPlaces( ref m_COTextColor );
                }

                // Both fades must be complete; if only one were checked, the texts could be hidden
                // while still partly visible.
                if( m_COColor.a >= 1f && m_COTextColor.a <= 0f )
                {
                    TowerPlaceManager.instance.HideTextInAllPlaces();
                    m_bEnableBlinking = false;
                }
            }
        }
    }

    /// <summary>
    /// Blinks only the given place and, unlike the parameterless overload, never stops by itself;
    /// Update stops calling it when the state or the place's IsFree changes.
    /// </summary>
    private void UpdateBlik( TowerPlace _coTowerPlace )
    {
        if( _BlinkSpeed > 0.0f )
        {
            m_fBlinkTimer += Time.deltaTime * _BlinkSpeed;

            // |cos| keeps alpha within 0 to 1 with a period of π/_BlinkSpeed seconds. At a
            // _BlinkSpeed of 3, the place goes from opaque to clear and back about every 1.05 s.
            m_COColor.a = Mathf.Abs( Mathf.Cos( m_fBlinkTimer ) );

            _coTowerPlace.SetBlend( ref m_COColor );
        }
    }

    /// <summary>
    /// Handles a tower placed during one of the four build states. In each, the new tower's
    /// CanBePressed is set to false, and the text shown comes from the TutorialData entry of that
    /// step.
    /// </summary>
    public void EvDropTower( Tower coTower )
    {
        if( m_eCurrentState == EState.WAIT_FOR_RB1 )
        {
            m_COFirstTower = coTower;

            _TowerPlaceFor1RB.RemoveText();

            // The place is left fully opaque because the blink could have stopped at any alpha.
            m_COColor.a = 1f;

            _TowerPlaceFor1RB.SetBlend( ref m_COColor );

            coTower.CanBePressed = false;

            // Terminado de primer draw
            GUICamera.instance.ShowDialogGeneral( false, _TutorialData[0]._ToDoSuccess, DialogGeneral.EMessageType.TASK_COMPLETED );

            DestroyAnimPlaceTower();
        }
        else
        if( m_eCurrentState == EState.WAIT_FOR_RB2 )
        {
            coTower.CanBePressed = false;

            _TowerPlaceFor2RB.RemoveText();

            // Terminado de segundo draw
            GUICamera.instance.ShowDialogGeneral( false, _TutorialData[2]._ToDoSuccess, DialogGeneral.EMessageType.TASK_COMPLETED );
        }
        else
        if( m_eCurrentState == EState.WAIT_FOR_R )
        {
            coTower.CanBePressed = false;

            _TowerPlaceForR.RemoveText();

            // WaitEmitingMonsters calls pair up across steps: each wave index is given true in one
            // step and false in a later one. Wave 2 was set true when ICON_NEW_MONSTER began and
            // is set false here, while wave 4 is set true here and false in
            // UpdateEndMessageBuildB1.
            WaveManager.instance.WaitEmitingMonsters( 2, false );

            GUICamera.instance.LockTower( _TowerRBToUnlock, false );
            GUICamera.instance.BounceTower( _TowerRToUnlock, false );

            WaveManager.instance.WaitEmitingMonsters( 4, true );

            // Terminado de tercer draw
            GUICamera.instance.ShowDialogGeneral( false, _TutorialData[4]._ThingsToDo[0], DialogGeneral.EMessageType.MESSAGE );

        }
        else
        if( m_eCurrentState == EState.BUILD_BLUE_TOWER )
        {
            // The blue tower replaces the earlier tower in m_COFirstTower, so the upgrade step
            // then points the player at it.
            m_COFirstTower = coTower;

            _TowerPlaceFor1RB.RemoveText();

            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[5]._ToDoSuccess, DialogGeneral.EMessageType.TASK_COMPLETED );
            coTower.CanBePressed = false;
            GUIMenuTowerSelect.instance.Locked = true;
            GUICamera.instance.BounceTower( _TowerBToUnlock, false );
        }
    }

    public void EvClickCoin( Coin coCoin )
    {
        m_nNumCreatedCoins--;

        // All three conditions must hold, so emptying the coins outside page 1 of COLLECT_COINS
        // shows nothing.
        if( m_nNumCreatedCoins == 0 && m_eCurrentState == EState.COLLECT_COINS && m_nInitTutPage == 1 )
        {
            GUICamera.instance.ShowDialogGeneral( false, _TutorialData[1]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
        }
    }

    public void EvCreateCoin( GameObject goCoin )
    {
        m_nNumCreatedCoins++;

        // Every coin gets the same fixed active time, not only the coins created during the coin
        // step.
        goCoin.GetComponent<Coin>().SetActiveTime( 9000000.0f );

        if( m_eCurrentState == EState.COLLECT_COINS )
        {
            // The press hint is attached only to coins created while COLLECT_COINS is current.
            goCoin.GetComponent<Coin>().CreateTutorial( _AnimPressCoin );
        }
    }

    public void EvShowTowerMenu( Tower coTower )
    {
    }

    /// <summary>
    /// Starts the tutorial when wave 0 activates. The state is still INTRO, so when intro page 0
    /// ends, the flow continues in UpdateEndMessageShowIntro. Wave 0 is given true here and false
    /// at the first message end in WAIT_FOR_RB1.
    /// </summary>
    public void EvWaveActivated( Wave coWave )
    {
        if( WaveManager.instance.CurrWaveIndex == 0 )
        {
            GUICamera.instance.LockTowers = true;
            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[0]._ThingsToDo[ 0 ], DialogGeneral.EMessageType.MESSAGE );

            GUIMenuTowerSelect.instance.Locked = true;

            WaveManager.instance.WaitEmitingMonsters( 0, true );
        }
    }

    public void EvWaveStartedEmitting( Wave coWave )
    {
        // Wave 4 starting to emit moves to SELL_TOWER from whatever state is current.
        if( WaveManager.instance.CurrWaveIndex == 4 )
        {
            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[5]._ThingsToDo[ 0 ], DialogGeneral.EMessageType.MESSAGE );

            m_eCurrentState = EState.SELL_TOWER;
            m_nInitTutPage = 0;
        }
    }

    /// <summary>
    /// A destroyed wave closes the first build by starting the coin step, shows page 0 of step 3 in
    /// ICON_NEW_MONSTER, and closes the blue tower build by starting the upgrade step.
    /// UpdateEndMessageWaitForRB2 has already switched the state to ICON_NEW_MONSTER without
    /// showing a message, so the text for that state comes from here.
    /// </summary>
    public void EvWaveDestroid( Wave coWave )
    {
        if( m_eCurrentState == EState.WAIT_FOR_RB1 )
        {
            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[1]._ThingsToDo[ 0 ], DialogGeneral.EMessageType.MESSAGE );

            m_nInitTutPage = 0;
            m_eCurrentState = EState.COLLECT_COINS;
        }
        else
        if( m_eCurrentState == EState.ICON_NEW_MONSTER )
        {
            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[3]._ThingsToDo[0], DialogGeneral.EMessageType.MESSAGE );
        }
        else
        if( m_eCurrentState == EState.BUILD_BLUE_TOWER )
        {
            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[6]._ThingsToDo[ 0 ], DialogGeneral.EMessageType.MESSAGE );
            m_eCurrentState = EState.ELE_6_BUY_UPGRADE;
            m_nInitTutPage = 0;
        }
    }

    public void EvCameraZoomOutEnd(  )
    {
    }

    /// <summary>
    /// When the tutorial dialog hides in ICON_NEW_MONSTER, the current page of step 3 is shown
    /// again, as TASK_COMPLETED.
    /// </summary>
    public void EvDialogTutorialEndHide( )
    {
        if( m_eCurrentState == EState.ICON_NEW_MONSTER )
        {
            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[3]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.TASK_COMPLETED );
        }
    }

    /// <summary>
    /// Runs after ActivatePopUp on intro page 5 has finished. It reads page 5 of step 0, so that
    /// entry needs at least six strings, and this is the only place where the state becomes
    /// WAIT_FOR_RB1.
    /// </summary>
    public void EvEndTowerPlacesPopUp( )
    {
        TowerPlaceManager.instance.AddTextToTowerPlace( _TowerPlaceFor1RB, _TowerPlaceText, _TextOffset );
        TowerPlaceManager.instance.LockAllPlaces( false );

        _TowerPlaceFor1RB.IsFree = true;

        CreateAnimPlaceTower();

        GUICamera.instance.ShowDialogGeneral( true, _TutorialData[0]._ThingsToDo[ 5 ], DialogGeneral.EMessageType.TASK_TO_DO );
        
        m_eCurrentState = EState.WAIT_FOR_RB1;

        GUICamera.instance.UnlockTower( _TowerRBToUnlock );
        GUICamera.instance.LockTower( _TowerRBToUnlock, false );
    }

    /// <summary>
    /// Any message that ends in a state advances that state's page, so showing an extra message in
    /// a state shifts which page comes next.
    /// </summary>
    public void EvEndMessageShow()
    {
        if( m_eCurrentState == EState.INTRO )
        {
            UpdateEndMessageShowIntro();
        }
        else
        if( m_eCurrentState == EState.WAIT_FOR_RB1 )
        {
            // Passes false for wave 0, which EvWaveActivated set true, and true for wave 1, which
            // UpdateEndMessageWaitForRB2 later sets false.
            WaveManager.instance.WaitEmitingMonsters( 0, false );
            WaveManager.instance.WaitEmitingMonsters( 1, true );
        }
        else
        if( m_eCurrentState == EState.COLLECT_COINS )
        {
            UpdateEndMessageCollectCoins();
        }
        else
        if( m_eCurrentState == EState.WAIT_FOR_RB2 )
        {
            UpdateEndMessageWaitForRB2();
        }
        else
        if( m_eCurrentState == EState.ICON_NEW_MONSTER )
        {
            UpdateEndMessageIconNewMonster();
        }
        else
        if( m_eCurrentState == EState.WAIT_FOR_R )
        {
            UpdateEndMessageWaitForR();
        }
        else
        if( m_eCurrentState == EState.SELL_TOWER )
        {
            UpdateEndMsgEl5SellTower();
        }
        else
        if( m_eCurrentState == EState.BUILD_BLUE_TOWER )
        {
            UpdateEndMessageBuildB1();
        }
        else
        if( m_eCurrentState == EState.ELE_6_BUY_UPGRADE )
        {
            UpdateEndMsgEl6BuyUpgrade();
        }
        else 
        if( m_eCurrentState == EState.ELE_7_THE_END )
        {
            UpdateEndMsgEl7EndGame();
        }
    }

    public void EvMonsterKilled( Monster coMonster )
    {
        // Only the first kill counts: setting the page to 2 closes this branch and lets
        // UpdateEndMessageWaitForR give wave 3 false once the success message ends.
        if( m_eCurrentState == EState.WAIT_FOR_R && m_nInitTutPage == 0 )
        {
            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[4]._ToDoSuccess, DialogGeneral.EMessageType.MESSAGE );

            m_nInitTutPage = 2;
        }
    }

    public void EvTowerSold( Tower coTower )
    {
        // Selling in SELL_TOWER moves to BUILD_BLUE_TOWER. It locks both earlier tower buttons,
        // unlocks and bounces the blue one, and puts the place text back on _TowerPlaceFor1RB so
        // that Update blinks that place again while it is free.
        if( m_eCurrentState == EState.SELL_TOWER )
        {
            GUICamera.instance.LockTower( _TowerRBToUnlock, true );
            GUICamera.instance.LockTower( _TowerRToUnlock, true );
            GUICamera.instance.LockTower( _TowerBToUnlock, false );
            GUICamera.instance.BounceTower( _TowerBToUnlock, true );

            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[5]._ToDoSuccess, DialogGeneral.EMessageType.TASK_TO_DO );

            TowerPlaceManager.instance.AddTextToTowerPlace( _TowerPlaceFor1RB, _TowerPlaceText, _TextOffset );
            m_eCurrentState = EState.BUILD_BLUE_TOWER;

            m_nInitTutPage = 0;

            // Undoes the lock that SELL_TOWER page 4 put on the upgrade button.
            GUIButtonUpgrade.instance.Locked = false;
        }
    }

    public void EvTowerUpgraded( Tower coTower )
    {
        if( m_eCurrentState == EState.ELE_6_BUY_UPGRADE )
        {
            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[6]._ToDoSuccess, DialogGeneral.EMessageType.MESSAGE );
            // The value 7 marks that the upgrade happened. The end of this success message
            // increments it to 8, which is the value UpdateEndMsgEl6BuyUpgrade waits for to finish
            // the step.
            m_nInitTutPage = 7;
            GuiButtonSell.instance.Locked = false;
            coTower.CanBePressed = false;
            GUIMenuTowerSelect.instance.Locked = true;

            m_COFirstTower.DeleteTutorial();
        }
    }

    /// <summary>
    /// Page 0 is shown by EvWaveActivated, so the first end lands on page 1. The pause hint appears
    /// on page 1 and is removed on page 2, where the health pool hint appears; that hint is removed
    /// on page 4, when wave 0 starts moving. Page 5 shows no text and opens the tower place pop-up.
    /// Ends past the string count do nothing, and the state never leaves INTRO here.
    /// </summary>
    private void UpdateEndMessageShowIntro()
    {
        m_nInitTutPage++;

        if( m_nInitTutPage < _TutorialData[0]._ThingsToDo.Length )
        {
            if( m_nInitTutPage == 1 )
            {
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[0]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
                CreateAnimPause();
            }
            else
            if( m_nInitTutPage == 2 )
            {
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[0]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
                DestroyAnimPause();
                CreateAnimOverHealthpool();
            }
            else
            if( m_nInitTutPage == 3 )
            {
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[0]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
            }
            else
            if( m_nInitTutPage == 4 )
            {
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[0]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
                DestroyAnimOverHealthpool();

                WaveManager.instance.GetWave( 0 ).StartMovingNow();
            }
            else
            if( m_nInitTutPage == 5 )
            {
                TowerPlaceManager.instance.ActivatePopUp();
            }
        }
    }

    /// <summary>
    /// With three strings in step 1: page 0 comes from EvWaveDestroid, page 1 is shown as a task
    /// while coins remain, and page 2 adds the coins hint. The next end then reaches page 3, which
    /// removes that hint and moves to WAIT_FOR_RB2 with page 0 of step 2.
    /// </summary>
    private void UpdateEndMessageCollectCoins()
    {
        m_nInitTutPage++;

        if( m_nInitTutPage < _TutorialData[1]._ThingsToDo.Length )
        {
            if( m_nInitTutPage == 1 )
            {
                if( m_nNumCreatedCoins > 0 )
                {
                    GUICamera.instance.ShowDialogGeneral( true, _TutorialData[1]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.TASK_TO_DO );
                }
                else
                {
                    GUICamera.instance.ShowDialogGeneral( true, _TutorialData[1]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
                }
            }
            else
            if( m_nInitTutPage == 2 )
            {
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[1]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
                CreateAnimCoinsHealthpool();
            }
        }
        else
        {
            DestroyAnimCoinsHealthpool();

            m_nInitTutPage = 0;

            m_eCurrentState = EState.WAIT_FOR_RB2;

            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[2]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
        }
    }

    /// <summary>
    /// Page 1 frees and labels the second place. Pages from 2 up to the string count show nothing.
    /// The end after the last page switches to ICON_NEW_MONSTER without a message and sets waves 2
    /// and 3 to true.
    /// </summary>
    private void UpdateEndMessageWaitForRB2()
    {
        m_nInitTutPage++;

        if( m_nInitTutPage < _TutorialData[2]._ThingsToDo.Length )
        {
            if( m_nInitTutPage == 1 )
            {
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[2]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.TASK_TO_DO );

                _TowerPlaceFor2RB.IsFree = true;

                TowerPlaceManager.instance.AddTextToTowerPlace( _TowerPlaceFor2RB, _TowerPlaceText, _TextOffset );
            }
        }
        else
        {
            WaveManager.instance.WaitEmitingMonsters( 1, false );
            WaveManager.instance.WaitEmitingMonsters( 2, true  );
            WaveManager.instance.WaitEmitingMonsters( 3, true  );

            m_nInitTutPage = 0;
            m_eCurrentState = EState.ICON_NEW_MONSTER;
        }
    }

    /// <summary>
    /// The page is not incremented here; this method acts only on the value 2 that EvMonsterKilled
    /// sets, and gives wave 3 false.
    /// </summary>
    private void UpdateEndMessageWaitForR()
    {
        if( m_nInitTutPage == 2 )
        {
            WaveManager.instance.WaitEmitingMonsters( 3, false );
        }

    }

    /// <summary>
    /// Page 0 comes from EvWaveDestroid and page 2 reveals the new enemy button. The end after the
    /// last page opens the third build: it frees and labels _TowerPlaceForR, unlocks and bounces
    /// the R button, and locks the RB button.
    /// </summary>
    private void UpdateEndMessageIconNewMonster()
    {
        m_nInitTutPage++;

        if( m_nInitTutPage < _TutorialData[3]._ThingsToDo.Length )
        {
            if( m_nInitTutPage == 1 )
            {
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[3]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
            }
            else
            if( m_nInitTutPage == 2 )
            {
                GUICamera.instance.ShowButtonNewEnemy( true, MenuHelp.EUnlockHelp.MONSTER_RED_NORMAL );
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[3]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.TASK_TO_DO );
            }
        }
        else
        {
            TowerPlaceManager.instance.AddTextToTowerPlace( _TowerPlaceForR, _TowerPlaceText, _TextOffset );
            
            _TowerPlaceForR.IsFree = true;

            GUICamera.instance.UnlockTower( _TowerRToUnlock );

            m_nInitTutPage = 0;

            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[4]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.TASK_TO_DO );

            m_eCurrentState = EState.WAIT_FOR_R;

            GUICamera.instance.LockTower( _TowerRBToUnlock, true );

            GUICamera.instance.BounceTower( _TowerRToUnlock, true );
            GUICamera.instance.LockTower( _TowerRToUnlock, false );
        }
    }

    /// <summary>
    /// Page 4 narrows pressing to m_COFirstTower, unlocks the select menu and locks upgrading, so
    /// that selling is the only option offered. If the strings run out before a sale, the state
    /// still becomes BUILD_BLUE_TOWER, but without the unlocks and text that EvTowerSold adds.
    /// </summary>
    private void UpdateEndMsgEl5SellTower()
    {
        m_nInitTutPage++;

        if( m_nInitTutPage < _TutorialData[5]._ThingsToDo.Length )
        {
            if( m_nInitTutPage == 1 )
            {
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[5]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
            }
            else
            if( m_nInitTutPage == 2 )
            {
                GUICamera.instance.UnlockTower( _TowerBToUnlock );
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[5]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
            }
            else
            if( m_nInitTutPage == 3 )
            {
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[5]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );

            }
            else
            if( m_nInitTutPage == 4 )
            {
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[5]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.TASK_TO_DO );
                
                m_COFirstTower.CreateTutorial( _AnimPressTower );

                GUIMenuTowerSelect.instance.Locked = false;   
                TowerManager.instance.AllTowersCanBePressed( false );
                m_COFirstTower.CanBePressed = true;

                GUIButtonUpgrade.instance.Locked = true;
            }
        }
        else
        {
            m_eCurrentState = EState.BUILD_BLUE_TOWER;
            m_nInitTutPage = 0;
        }
    }

    /// <summary>
    /// No page counter is kept here, so every message end in this state repeats these three calls.
    /// </summary>
    private void UpdateEndMessageBuildB1()
    {
        WaveManager.instance.WaitEmitingMonsters( 4, false  );
        WaveManager.instance.WaitEmitingMonsters( 5, true );
        GUICamera.instance.ShowButtonNewEnemy( true, MenuHelp.EUnlockHelp.MONSTER_BLUE_NORMAL );
    }

    private void UpdateEndMsgEl6BuyUpgrade()
    {
        m_nInitTutPage++;

        // Page 2 does for upgrading what SELL_TOWER page 4 does for selling, this time locking the
        // sell button instead.
        if( m_nInitTutPage < _TutorialData[6]._ThingsToDo.Length )
        {
            if( m_nInitTutPage == 1 )
            {
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[6]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
            }
            else
            if( m_nInitTutPage == 2 )
            {
                GUICamera.instance.ShowDialogGeneral( true, _TutorialData[6]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.TASK_TO_DO );
                
                m_COFirstTower.CreateTutorial( _AnimPressTower );

                GUIMenuTowerSelect.instance.Locked = false;   
                TowerManager.instance.AllTowersCanBePressed( false );
                m_COFirstTower.CanBePressed = true;

                GuiButtonSell.instance.Locked = true;
            }
        }
        else
        if( m_nInitTutPage == 8 )
        {
            m_nInitTutPage = 0;
            
            m_eCurrentState = EState.ELE_7_THE_END;
            
            m_COFirstTower.DeleteTutorial();
            m_COFirstTower.CanBePressed = false;

            WaveManager.instance.WaitEmitingMonsters( 5, false );
        }
    }

    /// <summary>
    /// Page 0 is shown by EvGameEnded, so each end shows the next page. When the pages run out, the
    /// end dialog delay that EvGameEnded made large is replaced with 0.
    /// </summary>
    private void UpdateEndMsgEl7EndGame()
    {
        m_nInitTutPage++;
        
        if( m_nInitTutPage < _TutorialData[7]._ThingsToDo.Length )
        {
            GUICamera.instance.ShowDialogGeneral( true, _TutorialData[7]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
        }
        else
        {
            m_nInitTutPage = 0;
            m_eCurrentState = EState.ELE_7_THE_END;

            GameStatus.instance.SetTimeBeforeDrawEndGameDialog( 0.0f );
        }
    }


    /// <summary>
    /// Mirrors every subscription made in Awake.
    /// </summary>
    public void OnDestroy()
    {
        Coin.       EventCoinPressed                -= EvClickCoin;
        CoinsManager.EventCoinCreated               -= EvCreateCoin;
        GameStatus. EventTowerDropped               -= EvDropTower;
        GameStatus. EventTowerMenuShowed            -= EvShowTowerMenu;
        GameStatus. EventCameraZoomOutEnded         -= EvCameraZoomOutEnd;
        GameStatus. EventWaveActivated              -= EvWaveActivated;
        GameStatus. EventMonsterKilled              -= EvMonsterKilled;
        GameStatus. EventGameEnded                  -= EvGameEnded;
        GameStatus. EventWaveDestroid               -= EvWaveDestroid;
        GameStatus. EventTowerSold                  -= EvTowerSold;
        Tower.      EventTowerUpgrade               -= EvTowerUpgraded;
        DialogTutorial.EventDialogEndHidng          -= EvDialogTutorialEndHide;
        DialogGeneral. EventMessageEndShow          -= EvEndMessageShow;
        TowerPlaceManager.EventEndPopUpTowerPlaces  -= EvEndTowerPlacesPopUp;
        Wave.       EventWaveStartedEmiting         -= EvWaveStartedEmitting;
        Level.      EventGameRestart                -= RestartStage;
    }

    /// <summary>
    /// A clone of the inactive template starts inactive, so it is activated here. It is parented to
    /// this object, and the template's world position is written as the clone's local position.
    /// </summary>
    private void CreateAnimPlaceTower()
    {
        if( _AnimPlaceTower )
        {
            m_GOAnimPlaceTower = Instantiate( _AnimPlaceTower ) as GameObject;
            m_GOAnimPlaceTower.active = true;
            m_GOAnimPlaceTower.transform.parent = transform;
            m_GOAnimPlaceTower.transform.localPosition = _AnimPlaceTower.transform.position;          
        }
    }

    /// <summary>
    /// Does nothing when no clone exists, which lets RestartStage call it in any state.
    /// </summary>
    private void DestroyAnimPlaceTower()
    {
        if( m_GOAnimPlaceTower )
        {
            Destroy( m_GOAnimPlaceTower );
            m_GOAnimPlaceTower = null;
        }
    }

    private void CreateAnimOverHealthpool()
    {
        if( _AnimHealthpool )
        {
            m_GOAnimOverHealthPool = Instantiate( _AnimHealthpool ) as GameObject;
            m_GOAnimOverHealthPool.transform.parent = transform;
            // The gems pool's world position plus the offset is written as a local position under
            // this object.
            m_GOAnimOverHealthPool.transform.localPosition = Level.instance.GOMainGemsPool.transform.position + _AnimOffsetGemsPool;
        }
    }

    private void DestroyAnimOverHealthpool()
    {
        if( m_GOAnimOverHealthPool )
        {
            Destroy( m_GOAnimOverHealthPool );
            m_GOAnimOverHealthPool = null;
        }
    }
    
    /// <summary>
    /// Uses the same prefab as the intro hint but a separate field and offset, so each clone can be
    /// destroyed on its own.
    /// </summary>
    private void CreateAnimCoinsHealthpool()
    {
        if( _AnimHealthpool )
        {
            m_GOAnimCoinsHealthPool = Instantiate( _AnimHealthpool ) as GameObject;
            m_GOAnimCoinsHealthPool.transform.parent = transform;
            m_GOAnimCoinsHealthPool.transform.localPosition = Level.instance.GOMainGemsPool.transform.position + _AnimOffsetCoinsHealthPool;
        }
    }

    private void DestroyAnimCoinsHealthpool()
    {
        if( m_GOAnimCoinsHealthPool )
        {
            Destroy( m_GOAnimCoinsHealthPool );
            m_GOAnimCoinsHealthPool = null;
        }
    }

    /// <summary>
    /// Unlike the other clones, this one is not parented to this object; it is removed only by
    /// DestroyAnimPause on intro page 2 or on restart.
    /// </summary>
    private void CreateAnimPause()
    {
        if( _AnimPause )
        {
            m_GOAnimPause = Instantiate( _AnimPause ) as GameObject;
            m_GOAnimPause.transform.position +=  new Vector3( 0, 0, -0.37f );
        }
    }

    /// <summary>
    /// Sends the tutorial straight to its ending from any state, showing page 0 of step 7 with a
    /// large end dialog delay that UpdateEndMsgEl7EndGame resets to 0 after the last page.
    /// </summary>
    private void EvGameEnded()
    {
        m_nInitTutPage = 0;
        m_eCurrentState = EState.ELE_7_THE_END;

        GameStatus.instance.SetTimeBeforeDrawEndGameDialog( 900000000.0f );
        GUICamera.instance.ShowDialogGeneral( true, _TutorialData[7]._ThingsToDo[ m_nInitTutPage ], DialogGeneral.EMessageType.MESSAGE );
    }

    private void DestroyAnimPause()
    {
        if( m_GOAnimPause )
        {
            Destroy( m_GOAnimPause );
            m_GOAnimPause = null;
        }
    }
}
