/*
 * Drives the main menu camera along one of several RNS paths and handles the main menu buttons.
 * Awake subscribes to dialog buttons and hides menu buttons according to a stored open counter and
 * the platform. Update forwards mouse input to the DialogManager, opens the quit confirm on Escape
 * and moves the camera. m_fTimer goes from 0 toward 1, or back toward 0 when m_bGoBack is set, and
 * is eased by _AnimMove into Position. Main menu buttons can switch the active path, load a stage
 * through the loading screen or open dialogs. m_bLockStartAndCredits blocks most buttons while a
 * screen or dialog is open, and the end-of-hiding events of the confirm, news and download dialogs
 * clear it.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/MainMenuCameraScript")]
public class MainMenuCameraScript : MonoBehaviour 
{
	public delegate void delegateVoid();
	/// <summary>
	/// Raised when Help or Credits is pressed so other scripts can lay out their screens; a camera
	/// transition has started along the matching path.
	/// </summary>
	public static event delegateVoid EventBtnHelpPressed;
	public static event delegateVoid EventBtnCreditsPressed;

	public RNS PathToMain;
	public RNS PathToOptions;
	public RNS PathToAbout;
	public RNS PathToHelp;
	public GUIDialog3DScript MainDialog;
	public GUIDialog3DScript OptionsDialog;
	public GUIDialog3DScript AboutDialog;
	public GUIDialog3DScript HelpDialog;	
	public GUILeaderboardRank _GlobalRank;
	public TextMesh _GameProgress;
	public float Speed;
	public GameObject LevelButtonPrefab;
	public GameObject _StartGameButton;

	public GameObject _FromTitleScreen;

	public GameObject _BtnHiScore;
	public GameObject _BtnCredits;
	public GameObject _BtnMoreGames;
	public GameObject _BtnAchievements;
	public GameObject _BtnExitGame;

	public DialogMoveFromToLinear _JellypediaLine;			//wysunicie linii jellypedii
	public AnimationCurve _AnimMove;					//krzywa zmiany animacji, do bloku ruchu pozycji kamery
	public DialogManager _DialogManager;				//do blokowania dialogw

	/// <summary>
	/// The path the camera is on now. Going back runs this same path in reverse, so it stays set to
	/// the last screen chosen.
	/// </summary>
	private RNS m_ActiveRNS;
	/// <summary>
	/// Eased progress along the active path: 0 is the menu end and 1 is the chosen screen.
	/// </summary>
	private float m_fPosition;
	private bool m_bGoBack;
	private GameObject m_GOHelp;
	private GameObject m_GOCredits;
	private bool m_bLockInput;
	private GameObject m_GOLastButtonpressed;
	private bool m_bLockStartAndCredits;
	private float m_fTimer;								//czas trwania animacji
	private Transform m_COTransform;

	public float Position
	{
		get { return m_fPosition; }
	}

	public bool LockInput
	{
		get { return m_bLockInput; }
		set { m_bLockInput = value; }
	}

	public bool LockStartAndCredits
	{
		get { return m_bLockStartAndCredits; }
		set { m_bLockStartAndCredits = value; }
	}

	void Awake()
	{
		m_COTransform = transform;

		//subskrypcja
		MainDialog.ButtonClicked += MainDialog_ButtonClicked;
		OptionsDialog.ButtonClicked += OptionsDialog_ButtonClicked;
		AboutDialog.ButtonClicked += CreditsDialog_ButtonClicked;

		m_ActiveRNS = PathToMain;

		SecurePrefs.SetInt("Stage0.0_testgroundState", 2);

		//PATCH wycinamy czci dialogu
		int nNumOpenedMainMenu = SecurePrefs.GetInt("NumOpenedMainMenu", 0);
		// The stored counter reveals buttons in steps. At 0 it is set to 1 and HiScore,
		// Achievements and More Games are hidden. At 1, once UnlockBtnHiScore is 1, it becomes 2
		// and only More Games is hidden. At 2, once UnlockBtnMoreGames is 1, it becomes 3 and none
		// are hidden. At 3 or more this block hides nothing.
		if(nNumOpenedMainMenu == 0)
		{
			SecurePrefs.SetInt("NumOpenedMainMenu", 1);
			_BtnHiScore.SetActiveRecursively(false);
			_BtnAchievements.SetActiveRecursively(false);
			_BtnMoreGames.SetActiveRecursively(false);
		}
		else if(nNumOpenedMainMenu == 1)
		{
			if(SecurePrefs.GetInt("UnlockBtnHiScore", 0) == 1)
			{
				SecurePrefs.SetInt("NumOpenedMainMenu", 2);
				_BtnMoreGames.SetActiveRecursively(false);
			}
			else
			{
				_BtnHiScore.SetActiveRecursively(false);
				_BtnAchievements.SetActiveRecursively(false);
				_BtnMoreGames.SetActiveRecursively(false);
			}
		}
		else if(nNumOpenedMainMenu == 2)
		{
			if(SecurePrefs.GetInt("UnlockBtnMoreGames", 0) == 1)
			{
				SecurePrefs.SetInt("NumOpenedMainMenu", 3);
			}
			else
			{
				_BtnMoreGames.SetActiveRecursively(false);
			}
		}

		//PATCH wycina przyciski HiScore & hievements & Exit na Platformach innych ni odpowiednie
   		if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.Android)
   		{
   			// This platform check runs after the counter block, so it can hide buttons the counter
   			// left visible. OSX player and Android keep Exit because of the else branch.
   			_BtnHiScore.SetActiveRecursively(false);
   			_BtnAchievements.SetActiveRecursively(false);
   		}
   		else if(Application.platform != RuntimePlatform.WindowsEditor)
   		{
   			// Every platform except OSX player, Android and the Windows editor loses the Exit
   			// button.
   			_BtnExitGame.SetActiveRecursively(false);
   		}
		//PATCH koniec

		//subskrypcja
		DialogConfirm.EventButtonPressed += EvQuitConfirmed;
		DialogConfirm.EventEndHiding += EvQuitEndHiding;
		DialogNews.EventEndHiding += EvQuitEndHiding;
		DialogDownload.EventEndHiding += EvQuitEndHiding;
	}
	void Start()
	{
		//LoadingScreenFade
		string Stage = SecurePrefs.GetString("LoadingStageName", "TitleScreen");
		// The stored stage name shows where the player came from: any stage but the title screen
		// fades the loading screen out.
		if (Stage != "TitleScreen")
		{
			GUILoadingScreen2.instance.ActivateFadeOut();
		}
		else
		{
			_FromTitleScreen.SetActiveRecursively(true);
		}


		m_GOHelp = GameObject.Find("DialogHelp");
		m_GOCredits = GameObject.Find("DialogAbout");
		// The Start Game button is treated as the last pressed button until another is pressed.
		m_GOLastButtonpressed = _StartGameButton;

		_GlobalRank.SetRank("id.JD.Rank.Global");

		// The stored gem score is clamped to 0..180 and written back before it is shown.
		SecurePrefs.SetInt("TotalGemHiScore", Mathf.Clamp(SecurePrefs.GetInt("TotalGemHiScore", 0), 0, 180));
		// Progress is the clamped gems over ten per gameplay stage, with one decimal, added to the
		// existing text. For example, 90 gems over 18 stages is 90 / 180 * 100 = 50.0%.
		_GameProgress.text += (SecurePrefs.GetInt("TotalGemHiScore", 0) / (StagesNames.NumGameplayStages() * 10f) * 100f).ToString("F1") + "%";
	}

	void OnDestroy()
	{
		DialogConfirm.EventButtonPressed -= EvQuitConfirmed;
		DialogConfirm.EventEndHiding -= EvQuitEndHiding;
		DialogNews.EventEndHiding -= EvQuitEndHiding;
		DialogDownload.EventEndHiding -= EvQuitEndHiding;
	}

	void Update()
	{
		//kontrola stanu sprztu gozikowego
		if((!m_bLockStartAndCredits)&&(!m_bLockInput)&&(Input.GetKeyUp(KeyCode.Escape)))
		{
			_DialogManager.ShowDialog("DialogConfirm");
			m_bLockStartAndCredits = true;
		}

		//sterowanie myszk / palcem na ekranie
		//pierwszy punkt dotknicia, przesunicie i podniesienie
		//-------------
		if(Input.GetMouseButtonDown(0))
		{
			_DialogManager.EvMouseButtonDown(Input.mousePosition);
		}
		if(Input.GetMouseButton(0))
		{
			_DialogManager.EvMouseButton(Input.mousePosition);
		}
		if(Input.GetMouseButtonUp(0))
		{
			_DialogManager.EvMouseButtonUp(Input.mousePosition);
		}
		//-------------

		//PIERWOTNY KOD KLASY MainMenuCameraScript
		if(m_fTimer != 0f || m_fTimer != 1f)
		{
			if(!m_bGoBack)
			{
				// The timer changes by Speed each frame, not by elapsed time, and is clamped to
				// 0..1. The camera's Y angle, position and orthographic size then all come from
				// the active path at the eased Position.
				m_fTimer += Speed;
			}
			else
			{
				m_fTimer -= Speed;
			}
			m_fTimer = Mathf.Clamp(m_fTimer, 0f, 1f);
			m_fPosition = _AnimMove.Evaluate(m_fTimer);
			m_COTransform.rotation = Quaternion.Euler(0f, m_ActiveRNS.GetAngle(m_fPosition), 0f);
			m_COTransform.position = m_ActiveRNS.GetPosition(m_fPosition);
			Camera.mainCamera.orthographicSize = m_ActiveRNS.GetOrtographic(m_fPosition);
		}
	}

	//przycisk wyjcia z menu ustawie
	void OptionsDialog_ButtonClicked(GUIDialog3DScript dialog)
	{
		if(!m_bLockInput)
		{
			// The dialog button is told apart by its GameObject name, so renaming a button in the
			// scene stops its case from matching.
			switch (dialog.PressedButton.name)
			{
				case "GoBack":
					m_bGoBack = true;
					this.enabled = true;
					break;
			}
		}
	}
	void CreditsDialog_ButtonClicked(GUIDialog3DScript dialog)
	{
		if(!m_bLockInput)
		{
			switch (dialog.PressedButton.name)
			{
				case "GoBack":
					m_bGoBack = true;
					this.enabled = true;
					break;
			}
		}
	}
	public void SwitchButtonGlow(GameObject goButtonPressed)
	{
		m_GOLastButtonpressed = goButtonPressed;
		m_GOLastButtonpressed.transform.FindChildRecursively("plane_xy_GLOW").GetComponent<FadeInOutItem>().Activate();
	}
	void MainDialog_ButtonClicked(GUIDialog3DScript dialog)
	{
		if(!m_bLockInput)
		{
		// Buttons react only when the camera is near either end of its path, not while it is
		// moving.
		if((m_fPosition > 0.98f) || (m_fPosition < 0.02f))
		{
			switch (dialog.PressedButton.name)
			{
				case "1.Start Game":
					if (!m_bLockStartAndCredits)
					{
						PlaySfxPress(dialog);
						SwitchButtonGlow(dialog.PressedButton.gameObject);
						
						//PATCH PLANETA
						Debug.LogWarning("DEV - Tutaj moge zablokowac ladowanie sie sava");
						// With a save present, the stored save stage is loaded; otherwise the
						// default stage is. Start later reads the same LoadingStageName key.
						if(SecurePrefs.GetInt("IsSaveGame", 0) == 1)
						{
							SecurePrefs.SetString("LoadingStageName", SecurePrefs.GetString("SaveGameStageName", string.Empty));
						}
						else
						{
							SecurePrefs.SetString("LoadingStageName", "Planeta");
						}
						//PATCH KONIEC
						
						m_bLockInput = true;
						GUILoadingScreen2.instance.ActivateFadeIn();
					}
					break;
				case "2.HiScore":
					if (!m_bLockStartAndCredits)
					{
						PlaySfxPress(dialog);
						SwitchButtonGlow(dialog.PressedButton.gameObject);

						Console.Visible = !Console.Visible;
						JDGameCenter.LaunchDashboard(false);
					}
					break;
				case "3.Credits":
					if (!m_bLockStartAndCredits)
					{
						PlaySfxPress(dialog);
						SwitchButtonGlow(dialog.PressedButton.gameObject);
						// The timer and Position are reset so the camera runs the new path from
						// its start. The lock stops other buttons until the screen's back handler
						// clears it.
						m_bGoBack = false;
						this.enabled = true;
						m_fTimer = 0f;
						m_fPosition = 0f;
						m_ActiveRNS = PathToAbout;
						m_bLockStartAndCredits = true;

						//teraz ukadamy linie jellypediowe
						if (EventBtnCreditsPressed != null)
						{
							EventBtnCreditsPressed();
						}
					}
					break;
				case "4.Help":
					if (!m_bLockStartAndCredits)
					{
						PlaySfxPress(dialog);
						SwitchButtonGlow(dialog.PressedButton.gameObject);
						m_bGoBack = false;
						this.enabled = true;
						m_fPosition = 0f;
						m_fTimer = 0f;
						m_ActiveRNS = PathToHelp;
						_JellypediaLine.Visible = false;
						m_bLockStartAndCredits = true;

						//teraz ukadamy linie jellypediowe
						if (EventBtnHelpPressed != null)
						{
							EventBtnHelpPressed();
						}
					}
					break;
				case "5.More Games":
					if (!m_bLockStartAndCredits)
					{
						Application.OpenURL("http://www.studio.example/redirect/JellyDefense_android_market.html");
					}
					break;
				case "6.IDcopyright":
					if (!m_bLockStartAndCredits)
					{
						PlaySfxPress(dialog);
						Application.OpenURL("http://www.studio.example/");
					}
					break;
				case "7.GameProgress":
					if (!m_bLockStartAndCredits)
					{
						// The progress scene opens only after CompletedTut1 is set.
						// ProgressMainMenu is stored as 1 before the fade starts.
						if(SecurePrefs.GetInt("CompletedTut1", 0) == 1)
						{
							SecurePrefs.SetString("LoadingStageName", "Progress");
							m_bLockInput = true;
							SecurePrefs.SetInt("ProgressMainMenu", 1);
							GUILoadingScreen2.instance.ActivateFadeIn();
						}
					}
					break;
				case "8. Achievements":
					if (!m_bLockStartAndCredits)
					{
						JDGameCenter.LaunchDashboard(true);
					}
					break;
				case "9.Exit (Mac)":
					if (!m_bLockStartAndCredits)
					{
						_DialogManager.ShowDialog("DialogConfirm");
						m_bLockStartAndCredits = true;
					}
					break;

				case "10.News":
					if (!m_bLockStartAndCredits)
					{
						DialogDownload dialogDownload = _DialogManager["DialogDownload"] as DialogDownload;
						// Downloads that are not cached yet take priority over the news. Whichever
						// dialog opens, its end-of-hiding event releases the lock.
						if(dialogDownload.CheckNotCachedDownloads())
						{
							_DialogManager.ShowDialog("DialogDownload");
						}
						else
						{
							_DialogManager.ShowDialog("DialogNews");
						}
						m_bLockStartAndCredits = true;
					}
					break;
			}
		}
		}
	}

	protected void EvQuitConfirmed(TDialog.EButtonType eButtonType, DialogConfirm.EType eType)
	{
		// Only YES quits; the dialog type is not checked.
		if(eButtonType == TDialog.EButtonType.YES)
		{
			Application.Quit();
		}
	}
	protected void EvQuitEndHiding()
	{
		m_bLockStartAndCredits = false;
	}
	void PlaySfxPress(GUIDialog3DScript dialog)
	{
		// The click sound is looked up on the pressed button's children, and buttons without one
		// play nothing.
		AudioSource audioSource = dialog.PressedButton.GetComponentInChildren<AudioSource>();
		if (audioSource)
			audioSource.Play();
	}

	void HelpDialog_ButtonClicked(GUIDialog3DScript dialog)
	{
	}
	//definicja nowej funkcji, aby mona byo spokojnie zduplikowa przycisk powrotu w menu help
	public void HelpDialog_GoBack()
	{
		// This is public so other screens, such as the credits scroller, can send the camera back.
		// Unlike the Options and Credits GoBack cases, it also clears the lock and shows the
		// jellypedia line again.
		if(!m_bLockInput)
		{
			m_bGoBack = true;
			this.enabled = true;
			m_bLockStartAndCredits = false;
			_JellypediaLine.Visible = true;
		}
	}
}
