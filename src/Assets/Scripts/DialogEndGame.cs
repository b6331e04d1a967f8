/*
 * Shows the win or lose screen at the end of a stage and plays its reveal as a frame-by-frame
 * state machine. Setting Visible to true resets all counters, picks the won or lost background and
 * disables the component. When the pop-up animation ends, EvPopUpEnd enables it again, so Update
 * only starts stepping through _State after that. The order is: gems, perfect icon, then each
 * score category counting up, then hi-score, then rank, then idle. A mouse click skips straight to
 * the final numbers. The buttons are ignored until the pop-up has ended. The restart button may
 * first route through tip or easy-mode dialogs, which are handled by event callbacks that
 * unsubscribe themselves.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Dialogs/DialogEndGame")]
public class DialogEndGame : TDialog
{
    enum EState
    {
        NOTHING,
        UPDATE_GEMS,
        UPDATE_PERFECT_ICON,
        UPDATE_POINTS_TIME,
        UPDATE_POINTS_MONSTERS,
        UPDATE_POINTS_TOWERS,
        UPDATE_POINTS_GEMS,
        UPDATE_POINTS_COINS,
        UPDATE_HISCORE,
        UPDATE_GLOBAL_RANK
    }

    /// <summary>
    /// Signature for EventBtnRestartPressed, which is raised after every restart path has called
    /// Level.EvRestartStage.
    /// </summary>
    public delegate void delegateVoid();

    public static event delegateVoid EventBtnRestartPressed;

    public GUICtrlAnim          _PerfectIcon;
    public GameObject           _BackgroundWon;
    public GameObject           _BackgroundLost;
    public GameObject           _FailIcon;
    public GameObject           _Poswiata;
    public GameObject           _FxWon;
    public DialogScaleInOut     _NewHiScore;
    public GUILeaderboardRank   _StageRank;
    public AudioSource          _SfxPerfectIcon;
    public AudioSource          _SfxArcadePoints;
    public SoundEffects         _SfxWinBackground;
    public AudioSource          _SfxButtonNextPressed;
    public AudioSource          _SfxButtonRestartPressed;
    public Texture2D            _GemTexture;
    public Texture2D            _NewGemTexture;
    public AnimationCurve       _AnimShowingPoints;
    public AudioSource          _SfxNewHiScore;
    public AudioSource          _SfxGlobalScore;
    public TextMesh             _TextHiScore;
    public TextMesh             _TextNamePoints;
    public TextMesh             _TextPoints;
    public TextMesh             _TextTotalPoints;
    public TextMesh             _TextNameTotalPoints;
    /// <summary>
    /// Seconds between crystals appearing. It is also the delay before the perfect icon.
    /// </summary>
    public float                _ShowTimeBtwCrystals = 0.5f;
    /// <summary>
    /// Seconds each score category takes to count up to its final value.
    /// </summary>
    public float                _TimeShowingPoints = 0.5f;
    /// <summary>
    /// Pool of messages. One is picked at random when the player is offered easy mode.
    /// </summary>
    public string[]             _GeneralTextEasyMode;
    /// <summary>
    /// Pool of messages. One is picked at random when a tactics tip is shown.
    /// </summary>
    public string[]             _GeneralTextChangeTactics;
    public GameObject[]         _GreenCrystals;
    /// <summary>
    /// Easy mode is offered only when NumLost exactly equals this value and easy mode is off.
    /// </summary>
    public int                  _NumLosesForEasyMode = 5;
    /// <summary>
    /// A tactics tip is shown only when NumLost exactly equals this value. This check is made
    /// before the easy-mode check.
    /// </summary>
    public int                  _NumLosesForChangeTactics = 3;

    /// <summary>
    /// Hi-score currently on screen. It starts at PrevHiScore on each showing, and
    /// UpdateHiScorePoints raises it once a higher score is seen.
    /// </summary>
    int         _HiScore;
    /// <summary>
    /// Shared by UpdateGems and UpdatePerfectIcon to space out their reveals.
    /// </summary>
    float       _Timer;
    /// <summary>
    /// Index of the next crystal to reveal.
    /// </summary>
    int         _CurrentCrystal;
    /// <summary>
    /// Scale captured in Awake. It is restored before each pop-up animation so every showing starts
    /// from the same scale.
    /// </summary>
    Vector3     _InitScaleFailed;
    /// <summary>
    /// How many of the last crystals shown get _NewGemTexture.
    /// </summary>
    int         _JustUnlockedGems;
    /// <summary>
    /// Elapsed time in the current counting or waiting state. It is reset to 0 at every state
    /// change.
    /// </summary>
    float       _TimerShowingPoints;
    EState      _State;
    int         _CurrentPointsTime;
    int         _CurrentPointsMonsters;
    int         _CurrentPointsTowers;
    int         _CurrentPointsGems;
    int         _CurrentPointsCoins;
    int         _CurrentPointsTotal;
    /// <summary>
    /// True for tutorial wins and for all losses. It skips the whole score reveal and the hi-score
    /// update.
    /// </summary>
    bool        _bShowingPointsDisabled;
    /// <summary>
    /// Set only by EvPopUpEnd. Until then ButtonPressed ignores input.
    /// </summary>
    bool        _bEndShowing;
    /// <summary>
    /// True while a tip or easy-mode dialog opened from the restart button is pending.
    /// </summary>
    bool        _bIsWatingToConfirm = false;

    bool        _bIsBonusStage;
    bool        _bIsTutorial;

    public bool IsVisible
    {
        // Stays true while the restart flow has hidden this dialog to show another one, so callers
        // still treat the end screen as open.
        get { return Visible || _bIsWatingToConfirm; }
    }

    public bool IsBonusStage
    {
        get { return _bIsBonusStage; }
        set { _bIsBonusStage = value; }
    }

    public bool IsTutorial
    {
        get { return _bIsTutorial; }
        set { _bIsTutorial = value; }
    }

    public override void Awake()
    {
        base.Awake();
        _InitScaleFailed = transform.localScale;
    }

    void Update()
    {
        switch (_State)
        {
            case EState.NOTHING:
                break;
            case EState.UPDATE_GEMS:
                UpdateGems();
                break;
            case EState.UPDATE_PERFECT_ICON:
                UpdatePerfectIcon();
                break;
            case EState.UPDATE_POINTS_TIME:
                UpdatePointsTime();
                break;
            case EState.UPDATE_POINTS_MONSTERS:
                UpdatePointsMonsters();
                break;
            case EState.UPDATE_POINTS_GEMS:
                UpdatePointsGems();
                break;
            case EState.UPDATE_POINTS_TOWERS:
                UpdatePointsTowers();
                break;
            case EState.UPDATE_POINTS_COINS:
                UpdatePointsCoins();
                break;
            case EState.UPDATE_HISCORE:
                UpdatePointsHiscore();
                break;
            case EState.UPDATE_GLOBAL_RANK:
                UpdateStagelRank();
                break;
        }

        // Clicking skips the reveal once it has passed the gems and the perfect icon. It also does
        // nothing when idle, so it cannot retrigger after the reveal has finished.
        if (Input.GetMouseButtonDown(0) && _State != EState.NOTHING && _State != EState.UPDATE_GEMS && _State != EState.UPDATE_PERFECT_ICON)
        {
            _TextHiScore.gameObject.SetActiveRecursively(true);

            _CurrentPointsTime         = GameStatus.instance.TimePoints;
            _CurrentPointsMonsters     = GameStatus.instance.MonstersPoints;
            _CurrentPointsGems         = GameStatus.instance.GemsPoints;
            // Towers and coins are shown together on one line.
            _CurrentPointsTowers       = GameStatus.instance.TowersPoints + GameStatus.instance.CoinsPoints;
            _CurrentPointsTotal        = _CurrentPointsTime + _CurrentPointsMonsters + _CurrentPointsGems + _CurrentPointsTowers;
            _TextPoints.text           = _CurrentPointsTime.ToString() + "\n" + _CurrentPointsMonsters.ToString() + "\n" + _CurrentPointsGems.ToString() + "\n" + _CurrentPointsTowers.ToString() + "\n";
            _TimerShowingPoints        = 0;
            _SfxArcadePoints.Stop();

            _TextNamePoints.text = "Time Bonus:\nMonsters:\nGems:\nCoins & Towers:\n-----------------------\n\n\nHi-Score:\n";
            _TextTotalPoints.text = _CurrentPointsTotal.ToString();
            _TextNameTotalPoints.text = "Total Score:";
            // Does nothing more if the hi-score was already raised earlier in this showing, so its
            // sound does not play twice.
            UpdateHiScorePoints();

            CheckFailAnim();
            _State = EState.NOTHING;
        }
    }

    void UpdateGems()
    {
        // Reveals one crystal per remaining life, up to the number of crystal objects. In bonus
        // stages none are shown and it goes straight to the perfect icon.
        if (_CurrentCrystal < _GreenCrystals.Length && _CurrentCrystal < GameStatus.instance.CurrentLife && !IsBonusStage)
        {
            _Timer += Time.deltaTime;
            if (_Timer >= _ShowTimeBtwCrystals)
            {
                // _Timer starts at _ShowTimeBtwCrystals (see Visible), so the first crystal
                // appears on the first frame and each later one after the interval.
                _Timer = 0;
                _GreenCrystals[_CurrentCrystal].SetActiveRecursively(true);
                _GreenCrystals[_CurrentCrystal].GetComponent<AudioSource>().Play();

                // set the new gem texture to the just unlocked gems.
                if (_CurrentCrystal >= GameStatus.instance.CurrentLife - _JustUnlockedGems)
                    _GreenCrystals[_CurrentCrystal].renderer.material.SetTexture("_MainTex", _NewGemTexture);
                else
                    _GreenCrystals[_CurrentCrystal].renderer.material.SetTexture("_MainTex", _GemTexture);

                _CurrentCrystal += 1;
            }
        }
        else
        {
            _State = EState.UPDATE_PERFECT_ICON;
        }
    }

    void UpdatePerfectIcon()
    {
        // The component is enabled only on a perfect win. Otherwise this falls straight through.
        // If enabled, the icon appears once _Timer reaches the interval again, and on the next
        // frame, with the icon now active, the flow moves on.
        if (!_PerfectIcon.gameObject.active && _PerfectIcon.enabled)
        {
            _Timer += Time.deltaTime;
            if (_Timer >= _ShowTimeBtwCrystals)
                _PerfectIcon.gameObject.SetActiveRecursively(true);
        }
        else
        {
            if (!_bShowingPointsDisabled)
            {
                _State = EState.UPDATE_POINTS_TIME;
                _TextNamePoints.text = "Time Bonus:";
                // The looping arcade sound plays through all the counting states and is stopped
                // when towers finish or when a click skips.
                _SfxArcadePoints.loop = true;
                _SfxArcadePoints.Play();
            }
            else
            {
                // Losses and tutorial wins end here. CheckFailAnim then plays the fail icon for a
                // loss.
                _State = EState.NOTHING;
                CheckFailAnim();
            }
        }
    }

    void UpdatePointsTime()
    {
        _TimerShowingPoints += Time.deltaTime;
        if (_TimerShowingPoints < _TimeShowingPoints)
        {
            // The curve maps normalized time from 0 to 1 onto a fraction of the final value. For
            // example, with 1000 time points, halfway through and a curve value of 0.5, it shows
            // 500.
            _CurrentPointsTime = (int)(GameStatus.instance.TimePoints * _AnimShowingPoints.Evaluate(_TimerShowingPoints / _TimeShowingPoints));
            _TextPoints.text = _CurrentPointsTime.ToString();
        }
        else
        {
            // Snaps to the exact value in case the curve does not end at 1. Then it adds the next
            // label line and moves to monsters.
            _CurrentPointsTime = GameStatus.instance.TimePoints;
            _TimerShowingPoints = 0;
            _State = EState.UPDATE_POINTS_MONSTERS;
            _TextNamePoints.text = "Time Bonus:\nMonsters:";
            _TextPoints.text = _CurrentPointsTime.ToString() + "\n" + _CurrentPointsMonsters.ToString();
        }
        _CurrentPointsTotal = _CurrentPointsTime;
    }

    void UpdatePointsMonsters()
    {
        _TimerShowingPoints += Time.deltaTime;
        if (_TimerShowingPoints < _TimeShowingPoints)
        {
            // Same count-up as time. Lines that are already finished are printed again above the
            // moving number.
            _CurrentPointsMonsters = (int)(GameStatus.instance.MonstersPoints * _AnimShowingPoints.Evaluate(_TimerShowingPoints / _TimeShowingPoints));
            _TextPoints.text = _CurrentPointsTime.ToString() + "\n" + _CurrentPointsMonsters.ToString();
        }
        else
        {
            _CurrentPointsMonsters = GameStatus.instance.MonstersPoints;
            _TimerShowingPoints = 0;
            _State = EState.UPDATE_POINTS_GEMS;
            _TextNamePoints.text = "Time Bonus:\nMonsters:\nGems:";
            _TextPoints.text = _CurrentPointsTime.ToString() + "\n" + _CurrentPointsMonsters.ToString() + "\n" + _CurrentPointsGems.ToString();
        }
        _CurrentPointsTotal = _CurrentPointsTime + _CurrentPointsMonsters;
    }

    void UpdatePointsGems()
    {
        _TimerShowingPoints += Time.deltaTime;
        if (_TimerShowingPoints < _TimeShowingPoints)
        {
            _CurrentPointsGems = (int)(GameStatus.instance.GemsPoints * _AnimShowingPoints.Evaluate(_TimerShowingPoints / _TimeShowingPoints));
            _TextPoints.text = _CurrentPointsTime.ToString() + "\n" + _CurrentPointsMonsters.ToString() + "\n" + _CurrentPointsGems.ToString();
        }
        else
        {
            // Snaps gems to the exact value and moves to towers, adding the "Coins & Towers:"
            // label.
            _CurrentPointsGems = GameStatus.instance.GemsPoints;
            _TimerShowingPoints = 0;
            _State = EState.UPDATE_POINTS_TOWERS;
            _TextNamePoints.text = "Time Bonus:\nMonsters:\nGems:\nCoins & Towers:";
            _TextPoints.text = _CurrentPointsTime.ToString() + "\n" + _CurrentPointsMonsters.ToString() + "\n" + _CurrentPointsGems.ToString() + "\n" + _CurrentPointsTowers.ToString();
        }
        _CurrentPointsTotal = _CurrentPointsTime + _CurrentPointsMonsters + _CurrentPointsGems;
    }

    void UpdatePointsTowers()
    {
        _TimerShowingPoints += Time.deltaTime;
        if (_TimerShowingPoints < _TimeShowingPoints)
        {
            // Counts up the combined towers and coins value.
            _CurrentPointsTowers = (int)((GameStatus.instance.TowersPoints + GameStatus.instance.CoinsPoints) * _AnimShowingPoints.Evaluate(_TimerShowingPoints / _TimeShowingPoints));
            _TextPoints.text = _CurrentPointsTime.ToString() + "\n" + _CurrentPointsMonsters.ToString() + "\n" + _CurrentPointsGems.ToString() + "\n" + _CurrentPointsTowers.ToString();
        }
        else
        {
            // Last counting step. It stops the loop sound, shows the total and moves to the
            // hi-score wait.
            _CurrentPointsTowers = GameStatus.instance.TowersPoints + GameStatus.instance.CoinsPoints;
            _TimerShowingPoints = 0;
            _State = EState.UPDATE_HISCORE;
            _SfxArcadePoints.Stop();

            _CurrentPointsTotal = _CurrentPointsTime + _CurrentPointsMonsters + _CurrentPointsGems + _CurrentPointsTowers;

            _TextNamePoints.text = "Time Bonus:\nMonsters:\nGems:\nCoins & Towers:\n-----------------------\n\n\n";
            _TextPoints.text = _CurrentPointsTime.ToString() + "\n" + _CurrentPointsMonsters.ToString() + "\n" + _CurrentPointsGems.ToString() + "\n" + _CurrentPointsTowers.ToString() + "\n";

            _TextTotalPoints.text = _CurrentPointsTotal.ToString();
            _TextNameTotalPoints.text = "Total Score:";
            _SfxGlobalScore.Play();
        }
    }

    void UpdatePointsCoins()
    {
        _TimerShowingPoints += Time.deltaTime;
        if (_TimerShowingPoints < _TimeShowingPoints)
        {
            _CurrentPointsCoins = (int)(GameStatus.instance.CoinsPoints * _AnimShowingPoints.Evaluate(_TimerShowingPoints / _TimeShowingPoints));
            _CurrentPointsTotal = _CurrentPointsTime + _CurrentPointsMonsters + _CurrentPointsGems + _CurrentPointsTowers + _CurrentPointsCoins;
            _TextPoints.text = _CurrentPointsTime.ToString() + "\n" + _CurrentPointsMonsters.ToString() + "\n" + _CurrentPointsGems.ToString() + "\n" + _CurrentPointsTowers.ToString() + "\n" + _CurrentPointsCoins.ToString();
        }
        else
        {
            _CurrentPointsCoins = GameStatus.instance.CoinsPoints;
            _TimerShowingPoints = 0;
            _State = EState.UPDATE_HISCORE;
            _SfxArcadePoints.Stop();

            _CurrentPointsTotal = _CurrentPointsTime + _CurrentPointsMonsters + _CurrentPointsGems + _CurrentPointsTowers + _CurrentPointsCoins;
            _TextNamePoints.text = "Time Bonus:\nMonsters:\nGems:\nTowers:\nCoins:\n-----------------------\nTotal Score:";
            _TextPoints.text = _CurrentPointsTime.ToString() + "\n" + _CurrentPointsMonsters.ToString() + "\n" + _CurrentPointsGems.ToString() + "\n" + _CurrentPointsTowers.ToString() + "\n" + _CurrentPointsCoins.ToString() + "\n\n" + _CurrentPointsTotal.ToString();
            _SfxGlobalScore.Play();
        }
    }

    void UpdatePointsHiscore()
    {
        _TimerShowingPoints += Time.deltaTime;
        // Waits one _TimeShowingPoints before showing the hi-score line and checking for a new
        // record.
        if (_TimerShowingPoints >= _TimeShowingPoints)
        {
            _State = EState.UPDATE_GLOBAL_RANK;
            _TimerShowingPoints = 0;

            _TextHiScore.gameObject.SetActiveRecursively(true);
            _TextNamePoints.text = "Time Bonus:\nMonsters:\nGems:\nCoins & Towers:\n-----------------------\n\n\nHi-Score:";
            UpdateHiScorePoints();
        }
    }

    /// <summary>
    /// Waits one more interval, then ends the reveal and checks for the fail animation.
    /// </summary>
    void UpdateStagelRank()
    {
        _TimerShowingPoints += Time.deltaTime;
        if (_TimerShowingPoints >= _TimeShowingPoints)
        {
            _State = EState.NOTHING;
            _TimerShowingPoints = 0;

            _TextNamePoints.text = "Time Bonus:\nMonsters:\nGems:\nCoins & Towers:\n-----------------------\n\n\nHi-Score:\n";

            CheckFailAnim();
        }
    }

    void UpdateHiScorePoints()
    {
        if (!_bShowingPointsDisabled)
        {
            int hiscore = GameStatus.instance.HiScore;
            // Only a score above the one shown brings up the new hi-score pop-up. Updating
            // _HiScore stops a second call from showing it again.
            if (hiscore > _HiScore)
            {
                _HiScore = hiscore;
                _TextHiScore.text = _HiScore.ToString();
                _NewHiScore.Visible = true;
                _SfxNewHiScore.Play();
            }
        }
    }

    void CheckFailAnim()
    {
        // Only for a loss, and only while the icon is inactive, so calls from several paths start
        // the animation once.
        if (GameStatus.instance.CurrentLife == 0 && !_FailIcon.active)
        {
            _FailIcon.SetActiveRecursively(true);
            _FailIcon.animation.Rewind();
            _FailIcon.animation.Play();
        }
    }

    public override bool Visible
    {
        // Visibility is read from the game object's active state.
        get { return gameObject.active; }
        set
        {
            // Both showing and hiding clear _bEndShowing, so the buttons stay locked until
            // EvPopUpEnd.
            _bEndShowing = false;
            if (value)
            {
                _TimerShowingPoints = 0;
                // Starting at the full interval lets the first crystal appear without delay.
                _Timer = _ShowTimeBtwCrystals;
                _State = EState.UPDATE_GEMS;

                _CurrentPointsTime = 0;
                _CurrentPointsMonsters = 0;
                _CurrentPointsTowers = 0;
                _CurrentPointsGems = 0;
                _CurrentPointsCoins = 0;
                _CurrentPointsTotal = 0;
                _TextNameTotalPoints.text = string.Empty;
                _TextTotalPoints.text = string.Empty;

                // Starting from the previous hi-score means a record set in this stage shows up as
                // a new hi-score.
                _HiScore = GameStatus.instance.PrevHiScore;
                _TextHiScore.text = _HiScore.ToString();
                _TextPoints.text = string.Empty;
                _TextNamePoints.text = string.Empty;

                _JustUnlockedGems = GameStatus.instance.JustUnlockedGems;

                MusicManager.instance.FadeOut();
                // Stops Update, and with it the reveal and the click skip, until EvPopUpEnd
                // enables the component again at the end of this animation.
                enabled = false;
                transform.localScale = _InitScaleFailed;
                animation.Rewind("DlgEndGamePopUp");
                animation.Play("DlgEndGamePopUp");

                if (_GreenCrystals.Length > 0)
                {
                    for (int i = 0; i < _GreenCrystals.Length; i++)
                        _GreenCrystals[i].SetActiveRecursively(false);
                }
                _PerfectIcon.enabled = false;
                _CurrentCrystal = 0;

                if (GameStatus.instance.CurrentLife > 0) // Has Win
                {
                    // A win with fewer lives than the level started with, or any bonus-stage win,
                    // shows no perfect icon or glow.
                    if (GameStatus.instance.CurrentLife < Level.instance.initLife || IsBonusStage)
                    {
                        _BackgroundWon.SetActiveRecursively(true);
                        _PerfectIcon.gameObject.SetActiveRecursively(false);
                        _Poswiata.SetActiveRecursively(false);
                    }
                    else
                    {
                        _BackgroundWon.SetActiveRecursively(true);
                        _PerfectIcon.gameObject.SetActiveRecursively(false);
                        // Enabling the component is the signal UpdatePerfectIcon checks. The icon
                        // object stays inactive until that state shows it.
                        _PerfectIcon.enabled = true;
                        _Poswiata.SetActiveRecursively(true);
                    }
                    _FxWon.SetActiveRecursively(false);
                    _NewHiScore.SetVisible(false);
                    _BackgroundLost.SetActiveRecursively(false);
                    _SfxWinBackground.FadeIn();

                    if (IsTutorial) // is only for tutorial!
                    {
                        // Tutorial wins hide the score panel and skip the counting.
                        _bShowingPointsDisabled = true;
                        _TextPoints.transform.parent.gameObject.SetActiveRecursively(false);
                    }
                    else
                    {
                        _TextPoints.transform.parent.gameObject.SetActiveRecursively(true);
                        _bShowingPointsDisabled = false;
                    }

                    _TextHiScore.gameObject.SetActiveRecursively(false);
                    _StageRank.gameObject.SetActiveRecursively(false);
                }
                else // Has Lost
                {
                    _BackgroundWon.SetActiveRecursively(false);
                    _PerfectIcon.gameObject.SetActiveRecursively(false);
                    _BackgroundLost.SetActiveRecursively(true);
                    _NewHiScore.SetVisible(false);

                    // Losses never show scores. The gems step ends at once because CurrentLife is
                    // 0, so the flow goes straight to the fail icon.
                    _bShowingPointsDisabled = true;
                    _TextPoints.transform.parent.gameObject.SetActiveRecursively(false);
                    _TextHiScore.gameObject.SetActiveRecursively(false);
                    _StageRank.gameObject.SetActiveRecursively(false);

                    animation.Rewind("DlgEndGameShake");
                    animation.Stop("DlgEndGameShake");
                    // Hidden here so that CheckFailAnim's inactive check lets it play again for
                    // this loss.
                    _FailIcon.SetActiveRecursively(false);
                }
                // When COJellyBot is set, the stage advances at once without waiting for the
                // player.
                if (GameStatus.instance.COJellyBot != null)
                    EvBtnNextPressed();
            }
            else
            {
                // Only a win faded the win background in, so only a win fades it out.
                if (GameStatus.instance.CurrentLife > 0)
                    _SfxWinBackground.FadeOut();
            }
        }
    }

    public void EvPopUpEnd()
    {
        // Called when the pop-up animation ends. It starts the Update state machine and unlocks
        // the buttons.
        enabled = true;
        _bEndShowing = true;
        if (GameStatus.instance.CurrentLife > 0)
            _FxWon.SetActiveRecursively(true);
    }

    protected override void ButtonPressed(string strName)
    {
        if (_bEndShowing)
        {
            switch (strName)
            {
                case "ButtonNext":
                    EvBtnNextPressed();
                    break;
                case "ButtonReset":
                    EvBtnResetPressed();
                    break;
            }
        }
    }

    void EvBtnNextPressed()
    {
        _SfxButtonNextPressed.Play();
        Level.instance.StartNextStage();
    }

    void EvBtnResetPressed()
    {
        // Uses equality, so the tip appears only on the loss that exactly hits the count. The
        // restart itself waits for EvGeneralIsHided.
        if (!GameStatus.instance.EasyModeEnabled && GameStatus.instance.NumLost == _NumLosesForChangeTactics)
        {
            DialogGeneral.EventMessageEndShow += EvGeneralIsHided;
            GUICamera.instance.HideEndGameMenu();
            GUICamera.instance.ShowDialogGeneral(true, _GeneralTextChangeTactics[Random.Range(0, _GeneralTextChangeTactics.Length)], DialogGeneral.EMessageType.MESSAGE);
            _bIsWatingToConfirm = true;
        }
        else if (!GameStatus.instance.EasyModeEnabled && GameStatus.instance.NumLost == _NumLosesForEasyMode)
        {
            // Offers easy mode through a confirm dialog and resets NumLost to 0.
            // EvBtnRestartConfirmed then calls this method again to restart.
            DialogConfirm.EventButtonPressed += EvBtnRestartConfirmed;
            GUICamera.instance.HideEndGameMenu();
            GUICamera.instance.ShowDialogGeneral(true, _GeneralTextEasyMode[Random.Range(0, _GeneralTextEasyMode.Length)], DialogGeneral.EMessageType.TASK_TO_DO);
            GUICamera.instance.ShowDialogConfirm(true, DialogConfirm.EType.NEED_HELP);
            GameStatus.instance.NumLost = 0;
            _bIsWatingToConfirm = true;
        }
        else
        {
            // If easy mode is on and the stage was won, easy mode is turned off again before the
            // restart.
            if (GameStatus.instance.EasyModeEnabled && GameStatus.instance.CurrentLife > 0)
            {
                WaveManager.instance.EnableEasyMode(-0.2f);
                GameStatus.instance.EasyModeEnabled = false;
            }

            Level.instance.EvRestartStage();
            _SfxButtonRestartPressed.Play();
            if (EventBtnRestartPressed != null)
                EventBtnRestartPressed();
        }
    }

    /// <summary>
    /// Unsubscribes before anything else so it runs once per offer. With NumLost now 0, the call to
    /// EvBtnResetPressed skips both dialog branches and restarts. After a YES, easy mode is already
    /// on, so those branches are skipped as well.
    /// </summary>
    void EvBtnRestartConfirmed(TDialog.EButtonType eButtonType, DialogConfirm.EType eType)
    {
        _bIsWatingToConfirm = false;
        DialogConfirm.EventButtonPressed -= EvBtnRestartConfirmed;
        GUICamera.instance.HideDialogGeneral();
        if (eButtonType == TDialog.EButtonType.YES)
        {
            GameStatus.instance.EasyModeEnabled = true;
            WaveManager.instance.EnableEasyMode(-0.4f);
        }

        EvBtnResetPressed();
    }

    /// <summary>
    /// Runs when the tactics tip closes. It unsubscribes and then restarts directly, without going
    /// back through the dialog checks.
    /// </summary>
    void EvGeneralIsHided()
    {
        _bIsWatingToConfirm = false;
        DialogGeneral.EventMessageEndShow -= EvGeneralIsHided;
        Level.instance.EvRestartStage();
        _SfxButtonRestartPressed.Play();
        if (EventBtnRestartPressed != null)
            EventBtnRestartPressed();
    }
}
