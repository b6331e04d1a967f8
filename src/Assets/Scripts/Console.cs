/*
 * Draws a draggable in-game debug window that toggles cheats, adjusts money, resets saves and
 * achievements, unlocks stages, and drives and monitors the bot. Awake registers the instance,
 * copies inspector flags into static mirrors that other code reads, and loads stored bot settings
 * from SecurePrefs; OnDestroy writes them back through SaveBotData. Each OnGUI pass where the
 * console, bot or debug flag is on calls MyConsole, which draws the controls and also pushes their
 * values into GameStatus and JellyBot2. StartBot applies the stored speed and return-try settings
 * and needs both of those instances to exist.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class Console : MonoBehaviour
{
	/// <summary>
	/// Window id passed to GUILayout.Window; it has to differ from the id of any other IMGUI window
	/// drawn at the same time.
	/// </summary>
	private const int windowId = 9999;
	
	/// <summary>
	/// Inspector-facing flags. _GodMode, _ShowHelathBar and _TakeCoins are copied into the static
	/// mirrors below in Awake and again on every console draw.
	/// </summary>
	public bool _ShowConsole = true;
	private bool _ShowDebug = false;
	public bool _AddExtraMoney = false;
	
	public bool _GodMode = false;
	public bool _ShowHelathBar = true;
	public bool _TakeCoins = false;
	public bool _EnableBot = false;
	public bool _BotPlayPerfect = false;
	public bool _BotSellTowers = false;
	public bool _CasualMode = false;
	
	public bool	_BotConsoleVisible = false;
	
	public GUISkin _GUISkin; 
	
	/// <summary>
	/// Set in Awake, so when several consoles exist, Visible reports on whichever one woke last.
	/// </summary>
	public static Console instance;
	#region MainWindow
	
	/// <summary>
	/// The starting position and size come from the screen size when the component is created;
	/// GUILayout.Window lays the window out to fit its content.
	/// </summary>
	Rect windowRect = new Rect (Screen.width * 0.1f, Screen.height * 0.15f, Screen.width * 0.5f, 100);
	
	/// <summary>
	/// Static copies of the flags, so other code can read them without a reference to the
	/// component.
	/// </summary>
	public static bool GodMode 	= false;
	public static bool ShowHelathBar = true;
	public static bool TakeCoins = false;
	public static bool UsePowerUps = false;
	public static bool SellWeakestTower = false;
	public static bool BuyUpgradeEvery50 = false;
	
	/// <summary>
	/// Label and tooltip pairs for the console controls. The text of enableBot is changed at
	/// runtime to switch between Enable and Disable.
	/// </summary>
	public static GUIContent casualMode = new GUIContent("Casual","All money x2");
	public static GUIContent extraMoney = new GUIContent("Extra Coins","+ 10000");
	public static GUIContent godMode = new GUIContent("God Mode","Utrata krysztalow nie przerywa gry");
	public static GUIContent healthBar = new GUIContent("Show Helth Bar","Pozaywanie wskaznika z zyciem potworkow");
	public static GUIContent takeCoins = new GUIContent("Take Coins","Automatyczne zbieranie pieniazkow");
	public static GUIContent unlockAll = new GUIContent("Unlock All","Odblokowywanie wszystkiego");
	public static GUIContent deleteSave = new GUIContent("Delete Save","Kasowanie Save'a");
	public static GUIContent deleteAchievements = new GUIContent("Delete Achievements","Kasowanie Achievementow");
	public static GUIContent enableBot = new GUIContent("Enable Bot","Wlaczanie bota");
	public static GUIContent botPlayPerfect = new GUIContent("Bot - Play Pefect","Bog stara sie grac na perfect");
	public static GUIContent botSellTowers = new GUIContent("Bot - Sell Towers","Bot sprzedaje wiezyczki gdy zniszczy wave");
	public static GUIContent botUsePowerUps = new GUIContent("Bot - Use power ups","Bot uzywa power up'y");
	public static GUIContent botSellWeakestTower = new GUIContent("Bot - Sell Weakest Tower","Bot sprzedaje najmniej wydajna wieze");
	public static GUIContent botBuyUpgradeEvey50 = new GUIContent("Bot - Buy/Upgrade every 50","Bot Upgrade'uje/kupuje co 50");
	#region BOT
	//bot
	public static Vector3 m_vFixAccel = new Vector3();
	public static Vector3 m_vDeltaAcceleration = new Vector3();

	/// <summary>
	/// Bot try bounds that the console text fields overwrite with any integer typed in.
	/// </summary>
	public static int m_nMinNumTries = 3000;
	public static int m_nMaxNumTries = 5000;
	private static int m_nLiczbaProbCofanie = 20;
	/// <summary>
	/// Copied into GameStatus.SpeedUp on every console draw while the bot is enabled.
	/// </summary>
	private static int m_nPredkoscBota = 22;
	/// <summary>
	/// Loaded from the NumFinishedGame key in Awake and written back whenever its console field
	/// parses.
	/// </summary>
	private static int m_nLiczbaPrzejscGry = 0;
	#endregion BOT
	
	void Awake()
	{
		if (instance != null)
			Debug.LogWarning("Jest wiecej niz jedna instancja Konsoli");
		
		instance = this;
		GodMode = _GodMode;
		ShowHelathBar = _ShowHelathBar;
		TakeCoins = _TakeCoins;
		m_nLiczbaPrzejscGry = SecurePrefs.GetInt("NumFinishedGame",0);
		#region BOT
		// Runs after the copies above, so stored values replace the inspector values of _GodMode,
		// GodMode and _EnableBot. When a key was never stored, that flag loads as false.
		LoadBotData();
		#endregion BOT
		
	}
	
	void Start () {
		// Adds the bonus once at start when the flag was preset. Unticking it in the console later
		// subtracts the same 10000.
		if (GameStatus.instance && _AddExtraMoney)
		{
			GameStatus.instance.CurrentMoney += 10000;	
		}
		if (GameStatus.instance && GameStatus.instance.COJellyBot)
		{
			// synch
			_BotPlayPerfect = GameStatus.instance.COJellyBot._PlayPerfect;
			_BotSellTowers = GameStatus.instance.COJellyBot._SellTowers;
		}
	
	}
	
	void OnGUI()
	{
		// When all three flags are off, nothing is drawn and no bot settings are pushed.
		if( !_ShowConsole && !_EnableBot && !_ShowDebug)
			return;
		
		if (_GUISkin)
		GUI.skin = _GUISkin;
		
		// GUILayout.Window returns the rectangle after dragging, so storing it back keeps the
		// window where the user left it.
		windowRect = GUILayout.Window(windowId, windowRect, MyConsole, "Console");
	}
		
	/// <summary>
	/// Window callback, run for each GUI event of a frame. The value pushes into GameStatus,
	/// JellyBot2 and SecurePrefs below therefore repeat several times per frame.
	/// </summary>
	private void MyConsole(int windowID)
	{
		
		if (_ShowDebug)
		{
		    GUILayout.BeginHorizontal();
			GUILayout.Label("Curr Acc = " + Input.acceleration.ToString());
			GUILayout.Label("Fix Acc = " + m_vFixAccel.ToString());
			GUILayout.Label("Delta Vec = " + m_vDeltaAcceleration.ToString());
			GUILayout.Label("Oreintation = " + iPhoneInput.orientation);
			GUILayout.EndHorizontal();
		}
		
		if (_ShowConsole)
		{
			GUILayout.BeginHorizontal();
				_CasualMode = GUILayout.Toggle(_CasualMode,casualMode);
			
			// The toggle is read into a local so that only a change moves money: ticking adds
			// 10000 and unticking subtracts 10000. Without a Level instance the flag keeps its old
			// value, so the toggle snaps back.
			bool addMoney = GUILayout.Toggle(_AddExtraMoney, extraMoney);
				if ( addMoney != _AddExtraMoney && Level.instance)
				{
					_AddExtraMoney = addMoney;
					if (_AddExtraMoney)
					{
						GameStatus.instance.CurrentMoney += 10000;	
					}
					else
					{
						GameStatus.instance.CurrentMoney -= 10000;	
					}
				}
				_GodMode = GUILayout.Toggle(_GodMode, godMode);
				_ShowHelathBar = GUILayout.Toggle(_ShowHelathBar, healthBar);
				_TakeCoins = GUILayout.Toggle(_TakeCoins, takeCoins);
				// The static mirrors are refreshed from the toggles on every draw.
				GodMode = _GodMode;
				ShowHelathBar = _ShowHelathBar;
				TakeCoins = _TakeCoins;
			GUILayout.EndHorizontal();
			
			GUILayout.BeginVertical();
				GUILayout.Space(20);
			GUILayout.EndVertical();
				
				GUILayout.BeginHorizontal();
				//enable bot button
				if ( GUILayout.Button(enableBot) && Level.instance)
				{
					// Disabling calls EnableBot once with false. Enabling only sets the flag; the
					// bot block below then calls EnableBot on every draw.
					if (_EnableBot)
					{
						enableBot.text = "Enable Bot";
						_EnableBot = false;
						GameStatus.instance.EnableBot(_EnableBot,_BotPlayPerfect,_BotSellTowers);
					}
					else
					{
						enableBot.text = "Disable Bot";
						_EnableBot = true;
					}
				}
			
				if (GUILayout.Button(unlockAll))
				{
					UnlockAllStages();
				}
			
				if (GUILayout.Button(deleteSave))
				{
					DeleteSave(string.Empty);
				}
				
				if (GUILayout.Button(deleteAchievements))
				{
					JDGameCenter.ResetAchievements();	
				}
				GUILayout.EndHorizontal();
				
				GUILayout.BeginVertical();
				GUILayout.Space(30);
				GUILayout.EndVertical();
				
				GUILayout.BeginHorizontal();
				_BotPlayPerfect = GUILayout.Toggle(_BotPlayPerfect,botPlayPerfect);
				_BotSellTowers =  GUILayout.Toggle(_BotSellTowers,botSellTowers);
				UsePowerUps  =  GUILayout.Toggle(UsePowerUps,botUsePowerUps);
				GUILayout.EndHorizontal();
			
				GUILayout.BeginVertical();
					GUILayout.Space(15);
				GUILayout.EndVertical();
			
			GUILayout.BeginHorizontal();
				SellWeakestTower =  GUILayout.Toggle(SellWeakestTower,botSellWeakestTower);
			    BuyUpgradeEvery50 =  GUILayout.Toggle(BuyUpgradeEvery50,botBuyUpgradeEvey50);
			GUILayout.EndHorizontal();
			
				string text;
				int value;
				GUILayout.BeginHorizontal();
                   GUILayout.Label("Min Num Tries") ;
                   // The field is rebuilt from the current value each draw. Text that fails to
                   // parse, such as an empty field or 12a, is dropped and the old number
                   // reappears.
                   text = GUILayout.TextArea(Console.m_nMinNumTries.ToString());
                   if (int.TryParse(text, out value))
                       Console.m_nMinNumTries = value;
                   GUILayout.Label("Max Num Tries") ;
                   text = GUILayout.TextArea(Console.m_nMaxNumTries.ToString());
                   if (int.TryParse(text, out value))
                       Console.m_nMaxNumTries = value;
				GUILayout.EndHorizontal();
			   
			   GUILayout.BeginHorizontal();
			         GUILayout.Label("Cofanie Liczba Prob") ;
                	 text = GUILayout.TextArea(m_nLiczbaProbCofanie.ToString());
                	 if (int.TryParse(text, out value))
                	     m_nLiczbaProbCofanie = value;
			         GUILayout.Label("Speed Up") ;
                	 text = GUILayout.TextArea(m_nPredkoscBota.ToString());
                	 if (int.TryParse(text, out value))
                	     m_nPredkoscBota = value;
			         GUILayout.Label("Liczba Przejsc Gry") ;
                	 text = GUILayout.TextArea(m_nLiczbaPrzejscGry.ToString());
                	 if (int.TryParse(text, out value))
                	 {
                	     m_nLiczbaPrzejscGry = value;
                	     SecurePrefs.SetInt("NumFinishedGame", m_nLiczbaPrzejscGry);
                	     // Stores the count and sets extra monsters to -0.1 plus 0.1 per finished
                	     // game, with the count clamped to 0–6. For example, 0 gives -0.1, 3 gives
                	     // 0.2 and 10 gives 0.5. This runs on every draw, because the number shown
                	     // in the field always parses.
                	     WaveManager.instance.ExtraMonstersInWave = -0.1f + 0.1f * Mathf.Clamp(m_nLiczbaPrzejscGry, 0, 6);
                	 }
			   GUILayout.EndHorizontal();
		}
		
		if (_EnableBot)
		{
			
			// Called on every draw, so changes to the play-perfect and sell-towers toggles reach
			// the bot at once.
			GameStatus.instance.EnableBot(_EnableBot,_BotPlayPerfect,_BotSellTowers);
			
			GUILayout.BeginVertical();
					GUILayout.Space(15);
			GUILayout.EndVertical();
			
			if ( JellyBot2.instance != null)
			{
				GUILayout.BeginHorizontal();
					GUILayout.Label("Max Nr Wave Killed = "+JellyBot2.instance.MaxWaveKilled.ToString()) ;
				    GUILayout.Label("Calkowita Liczba prob = "+JellyBot2.instance.TotalNumTries.ToString()) ;
				    GUILayout.Label("Aktualna Liczba prob = "+JellyBot2.instance.CurrNumTries.ToString()) ;
				GUILayout.EndHorizontal();

			    // The console values overwrite the bot's return-try count and the game speed on
			    // each draw.
			    JellyBot2.instance.NumTriesBeforeReturn = m_nLiczbaProbCofanie;
				GameStatus.instance.SpeedUp = m_nPredkoscBota;
				GUILayout.BeginHorizontal();
				
					 List<int> numPerf = JellyBot2.instance.NumPerfects;
					 Dictionary<int,int> numIteracji = JellyBot2.instance.NumRestartStage;
					 string dispString = string.Empty;
					 int numIter = 0;
					 int numPerfect = 0;
					 // Builds one line per wave, from the first through MaxWaveKilled inclusive.
					 // Waves missing from either collection show 0. With MaxWaveKilled at 2, this
					 // prints Wave no 1 to 3.
					 for (int i=0;i<JellyBot2.instance.MaxWaveKilled+1;++i)
						{
						 numIter = 0;
						 numPerfect = 0; 
							if (numIteracji.ContainsKey(i))
							{
								numIter = numIteracji[i];
							}
						 	if (numPerf.Count>i)
							{
								numPerfect = numPerf[i];
							}
						 	dispString += "Wave no: "+(i+1).ToString()+"    perfect : "+numPerfect.ToString()+"     iteracje : "+ numIter.ToString()+"\n";
						}
					 
					 GUILayout.Label(dispString);
				GUILayout.EndHorizontal();
			}
		}
		// Only the top 20-pixel strip drags the window; the 10000 width covers any window width.
		GUI.DragWindow(new Rect (0, 0, 10000, 20));
	}
	#endregion MainWindow
	
	
	/// <summary>
	/// Reports the registered instance's console flag, or false when no instance has woken.
	/// </summary>
	public static bool Visible
	{
		get
		{
			if (instance != null)
			{
				return instance._ShowConsole;
			}
			return false;
		}
		set 
		{
			if (instance != null)
			{
			}
		}
	}
	
	/// <summary>
	/// Clears the saved game through InitSaveGame.StaticClearSave.
	/// </summary>
	public static void DeleteSave(string strCurrStageName)
	{
		InitSaveGame.StaticClearSave();
	}
	
	/// <summary>
	/// Walks every stage file name and sets its State key to 2 when the stored value is missing
	/// (-1), 0 or 3. Stages holding any other value keep it.
	/// </summary>
	public static void UnlockAllStages()
	{
		Dictionary<int, string>.Enumerator  stagnamesEnum = StagesNames.GetStageFileNamesEnumerator();
		int level = 0;
		while(stagnamesEnum.MoveNext())
		{
        	level = SecurePrefs.GetInt(stagnamesEnum.Current.Value.ToString() + "State", -1);
			if (level == -1 || level == 0 || (level == 3))
			{
				SecurePrefs.SetInt(stagnamesEnum.Current.Value.ToString() + "State",2);
			}
		}
	}
	/// <summary>
	/// Stores each flag as 0 or 1. Speed and return-try count are written only when GameStatus or
	/// JellyBot2 exists; otherwise their previously stored values stay.
	/// </summary>
	public void SaveBotData()
	{
	// bot settings
			SecurePrefs.SetInt("_EnableBot",Convert.ToInt32(_EnableBot));
			SecurePrefs.SetInt("_GodMode",Convert.ToInt32(_GodMode));
			SecurePrefs.SetInt("_CasualMode",Convert.ToInt32(_CasualMode));
			SecurePrefs.SetInt("_BotPlayPerfect",Convert.ToInt32(_BotPlayPerfect));
			SecurePrefs.SetInt("_BotSellTowers",Convert.ToInt32(_BotSellTowers));
			SecurePrefs.SetInt("UsePowerUps",Convert.ToInt32(UsePowerUps));
			SecurePrefs.SetInt("SellWeakestTower",Convert.ToInt32(SellWeakestTower));
			SecurePrefs.SetInt("BuyUpgradeEvery50",Convert.ToInt32(BuyUpgradeEvery50));
	//speedup
		if (GameStatus.instance)
		{
			SecurePrefs.SetInt("SpeedUp",GameStatus.instance.SpeedUp);
		}
		if (JellyBot2.instance)
		{
			SecurePrefs.SetInt("NumBeforeReturn",JellyBot2.instance.NumTriesBeforeReturn);
		}
	}
	/// <summary>
	/// Reads each flag with a default of 0, so a missing key gives false and any nonzero stored
	/// value gives true. The Enable Bot label is updated to match.
	/// </summary>
	public void LoadBotData()
	{
			// bot settings
			_EnableBot = Convert.ToBoolean(SecurePrefs.GetInt("_EnableBot",0));
			enableBot.text = _EnableBot ? "Disable Bot" : "Enable Bot";
			_GodMode = Convert.ToBoolean(SecurePrefs.GetInt("_GodMode",0));
			GodMode = _GodMode;
			_CasualMode = Convert.ToBoolean(SecurePrefs.GetInt("_CasualMode",0));
			_BotPlayPerfect = Convert.ToBoolean(SecurePrefs.GetInt("_BotPlayPerfect",0));
			_BotSellTowers = Convert.ToBoolean(SecurePrefs.GetInt("_BotSellTowers",0));
			UsePowerUps = Convert.ToBoolean(SecurePrefs.GetInt("UsePowerUps",0));
			SellWeakestTower = Convert.ToBoolean(SecurePrefs.GetInt("SellWeakestTower",0));
			BuyUpgradeEvery50 = Convert.ToBoolean(SecurePrefs.GetInt("BuyUpgradeEvery50",0));
	}
	
	void OnDestroy()
	{
		SaveBotData();
	}
	
	/// <summary>
	/// Reads speed with a default of 22 and return tries with a default of 0, and copies the speed
	/// to LogicManager. GameStatus.instance and JellyBot2.instance must both be non-null.
	/// </summary>
	public void StartBot()
	{
		GameStatus.instance.EnableBot(_EnableBot,_BotPlayPerfect,_BotSellTowers);
		GameStatus.instance.SpeedUp = SecurePrefs.GetInt("SpeedUp",22);
		LogicManager.speedUp = GameStatus.instance.SpeedUp;
		JellyBot2.instance.NumTriesBeforeReturn = SecurePrefs.GetInt("NumBeforeReturn",0);
	}
}
