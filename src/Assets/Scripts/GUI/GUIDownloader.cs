/*
 * Checks at startup whether every entry in _Bundles is already on the device, and goes straight to
 * the main menu if so. Otherwise it shows a download window and loads entries one at a time, from
 * the first missing entry to the end of the array, including later entries that are already
 * cached. Awake records that first missing index in m_nCurrURL, and the Begin Download button
 * passes it to LoadBundle. Each success callback then advances the index and loads the next entry.
 * The loader's callbacks fill m_COWWW, m_bError and m_strError, which OnGUI reads each frame to
 * draw per-file and total progress.
 */
using UnityEngine;
using System.IO;

public class GUIDownloader : MonoBehaviour
{
	[System.Serializable]
	public class DownloadData
	{
		public enum EDataType
		{
			BUNDLE = 0,
			SCENE
		}

		public EDataType	_DataType;
		public string		_Name;
		public string		_Url;
	}
	
	/// <summary>
	/// Fixed ID handed to GUILayout.Window so the window keeps its identity from frame to frame.
	/// </summary>
	const int	windowId = 9999;
	public GUITexture _GUITextureImage;
	public GUITexture _GUITextureBgrnd;
	public DownloadData[] _Bundles;

	private Color	m_vColor;
	/// <summary>
	/// Leaves a 5% margin on each side; GUILayout.Window returns the possibly dragged rect each
	/// frame and OnGUI stores it back here.
	/// </summary>
	private Rect 	windowRect 		= new Rect(Screen.width * 0.05f, Screen.height * 0.05f, Screen.width * 0.9f, Screen.height * 0.9f);

	/// <summary>
	/// Set by EvDownloadStarted and cleared after the last entry finishes; while it is null the
	/// window shows no live percentage.
	/// </summary>
	private WWW 	m_COWWW;
	private bool 	m_bError;
	private string 	m_strError;
	private float 	m_fProgress;
	private bool 	m_bDownloadStarted;
	private bool 	m_bNotCached 	= false;
	/// <summary>
	/// Stays -1 when nothing is missing; otherwise it is the entry being downloaded, and every
	/// index below it is counted as done.
	/// </summary>
	private int 	m_nCurrURL 		= -1;
	
	void Awake() 
	{
		//--- Set cover image position---
		_GUITextureImage.pixelInset = new Rect(0, (Screen.height - Screen.width) / 2, Screen.width, Screen.width);
		_GUITextureBgrnd.pixelInset = new Rect(0, (Screen.height - Screen.width) / 2, Screen.width, Screen.width);
		m_vColor = _GUITextureImage.color;
		_GUITextureImage.color = m_vColor;
		_GUITextureBgrnd.color = m_vColor;

		//---Check that bundle is not cashet---
		for(int nI = 0; nI < _Bundles.Length; nI++)
		{
			// Scenes are checked against Unity's cache with version 1, the same version LoadBundle
			// passes to LoadScene; plain bundles are checked by name through AssetBundleLoader.
			if(_Bundles[nI]._DataType == DownloadData.EDataType.SCENE && !Caching.IsVersionCached(_Bundles[nI]._Url, 1))
			{
				m_bNotCached = true;
				m_nCurrURL = nI;
				// Only the first missing entry is recorded, and downloading later starts from
				// there.
				break;
			}
			else if(_Bundles[nI]._DataType == DownloadData.EDataType.BUNDLE && !AssetBundleLoader.IsBundleExist(_Bundles[nI]._Name))
			{
				m_bNotCached = true;
				m_nCurrURL = nI;
				break;
			}
		}
		
		if(!m_bNotCached)
		{
			//---Go to menu---
			SecurePrefs.SetString("LoadingStageName", "TitleScreen");
			Application.LoadLevel("MainMenu3D");
		}
	}
	
	void Update() 
	{
		// m_bError is set only by EvSceneFailLoad, so a click leaves this screen only after a
		// failed load.
		if(m_bError && Input.GetMouseButtonDown(0))
		{
			//---Go to menu---
			SecurePrefs.SetString("LoadingStageName", "TitleScreen");
			Application.LoadLevel("MainMenu3D");
		}
	}

	/// <summary>
	/// Success callback for both scene and bundle loads. With 24 entries and a first missing index
	/// of 5, it runs for indices 5 to 23. After index 23 it becomes 24, equal to Length, and the
	/// menu branch is taken.
	/// </summary>
	void EvSceneDidLoad(AssetBundle coBundle, string strName)
	{
		m_nCurrURL++;

		if(m_nCurrURL < _Bundles.Length)
		{
			// Loaded bundles are released before the next entry starts, so only one is held at a
			// time.
			AssetBundleLoader.UnloadAll();
			LoadBundle(m_nCurrURL);
		}
		else
		{
			// Clearing the WWW switches the total label to the whole-file formula.
			m_COWWW = null;
			//---Go to menu---
			SecurePrefs.SetString("LoadingStageName", "TitleScreen");
			Application.LoadLevel("MainMenu3D");
			AssetBundleLoader.UnloadAll();
		}
	}

	/// <summary>
	/// Failure callback: the index is not advanced and nothing is retried here. The shown message
	/// depends only on network reachability.
	/// </summary>
	void EvSceneFailLoad(string strError)
	{
		m_bError = true;
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			m_strError = "No internet connection !";
		}
		else
		{
			m_strError = "Unable to connect !";	
		}
	}

	void EvDownloadStarted(WWW coWWW)
	{
		m_COWWW = coWWW;
	}

	void OnGUI() 
	{
		// The window is drawn only when Awake found a missing entry.
		if(m_bNotCached)
		{
			windowRect = GUILayout.Window(windowId, windowRect, DownloadConsole, "Download Console");
		}
	}
	
	void LoadBundle(int nIndex)
	{
		if(_Bundles[nIndex]._DataType == DownloadData.EDataType.SCENE)
		{
			StartCoroutine(AssetBundleLoader.LoadScene(_Bundles[nIndex]._Name, _Bundles[nIndex]._Url, 1, EvSceneDidLoad, EvSceneFailLoad, EvDownloadStarted));
		}
		else
		{
			StartCoroutine(AssetBundleLoader.DownloadBundle(_Bundles[nIndex]._Name, _Bundles[nIndex]._Url, true, EvSceneDidLoad, EvSceneFailLoad, EvDownloadStarted));
		}
	}
	
	void DownloadConsole(int nWindowID) 
	{
		// Two separate ifs rather than if/else, so on the frame the button is pressed the progress
		// list is drawn as well.
		if(!m_bDownloadStarted)
		{
			//---Show download info---
			GUILayout.BeginVertical();
			
			GUILayout.Space(20);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(	"There is about 20 mb data to download." +
							  	"\nPlease press the button below to start downloading.");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.Space(20);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("Begin Download", GUILayout.Width(200), GUILayout.Height(50)))
			{
				// The flag is set before LoadBundle so the button cannot start the same entry
				// twice.
				m_bDownloadStarted = true;
				LoadBundle(m_nCurrURL);
			}
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.EndVertical();
		}
		
		if(m_bDownloadStarted)
		{
			//---Show download bundle info---
			int nStartURL = 0;
			GUILayout.BeginHorizontal();
			for(int nI = 0; nI < 4 && nStartURL < _Bundles.Length; nI++)
			{
				GUILayout.BeginVertical();
				for(int nJ = 0; nJ < 7 && nStartURL < _Bundles.Length; nStartURL++, nJ++)
				{
					if(nStartURL < m_nCurrURL)
					{
						GUILayout.Label("File " + (nStartURL + 1) + " : Done");
					}
					else if(nStartURL == m_nCurrURL && !m_bError && m_COWWW != null)
					{
						GUILayout.Label("File " + (m_nCurrURL + 1) + " : " + (int)(m_COWWW.progress * 100) + " %");
					}
					else
					{
						GUILayout.Label("File " + (nStartURL + 1) + " : Waiting");
					}
				}
				GUILayout.EndVertical();
			}
			GUILayout.EndHorizontal();
		}
		
		GUILayout.BeginVertical();
		//---Byte left to download---
		if(m_bDownloadStarted)
		{ 
			if(m_COWWW != null)
			{
				// Finished entries plus the current fraction, as a share of all entries: index 12
				// at progress 0.5 of 24 gives 12.5*100/24, which truncates to 52.
				GUILayout.Label("Total : " + (int)(((m_nCurrURL + m_COWWW.progress) * 100) / _Bundles.Length) + " %");
			}
			else
			{
				// Without a live WWW only finished entries count: index 12 of 24 gives 50.
				GUILayout.Label("Total : " + (int)(((float)(m_nCurrURL * 100) ) / (float)_Bundles.Length) + " %");
			}
		}

		//---Download mesasge---
		if(m_bError)
		{
			GUILayout.Label("Error : " + m_strError);
		}
		
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Editor context-menu helper that fills _Bundles with 24 entries: one first stage, 6 stages of
	/// 3 sub-stages, four bonus stages and one plain bundle, 1+18+4+1 = 24.
	/// </summary>
	[ContextMenu("Init URL's")]
	public void InitURL()
	{
		int nSize = 24;
		_Bundles = new DownloadData[nSize];
		for(int nI = 0; nI < nSize; nI++)
		{
			_Bundles[nI] = new DownloadData();
		}
		
		int nNumb = 0;
		
		_Bundles[nNumb]._DataType = DownloadData.EDataType.SCENE;
		_Bundles[nNumb]._Name = "Stage1.0";
		_Bundles[nNumb++]._Url = "file://c:/AssetBundles/Stage1.0.assetbundle";

		// The inner loop's step advances nNumb, so these 18 entries land at indices 1 to 18.
		for(int nI = 1; nI <= 6; nI++)
		{
			for(int nJ = 1; nJ <= 3; nJ++,nNumb++)
			{
				_Bundles[nNumb]._DataType = DownloadData.EDataType.SCENE;
				_Bundles[nNumb]._Name = "Stage" + nI + "." + nJ;
				_Bundles[nNumb]._Url = "file://c:/AssetBundles/Stage" + nI + "." + nJ + ".assetbundle";
			}
		}

		_Bundles[nNumb]._DataType = DownloadData.EDataType.SCENE;
		_Bundles[nNumb]._Name = "BonusStage_Meteor";
		_Bundles[nNumb++]._Url = "file://c:/AssetBundles/BonusStage_Meteor.assetbundle";
		
		_Bundles[nNumb]._DataType = DownloadData.EDataType.SCENE;
		_Bundles[nNumb]._Name = "BonusStage_Money";
		_Bundles[nNumb++]._Url = "file://c:/AssetBundles/BonusStage_Money.assetbundle";
		
		_Bundles[nNumb]._DataType = DownloadData.EDataType.SCENE;
		_Bundles[nNumb]._Name = "BonusStage_Tornado";
		_Bundles[nNumb++]._Url = "file://c:/AssetBundles/BonusStage_Tornado.assetbundle";
		
		_Bundles[nNumb]._DataType = DownloadData.EDataType.SCENE;
		_Bundles[nNumb]._Name = "BonusStage_Storm";
		_Bundles[nNumb++]._Url = "file://c:/AssetBundles/BonusStage_Storm.assetbundle";
		
		// The only BUNDLE entry, at index 23, is checked by name instead of through the scene
		// cache.
		_Bundles[nNumb]._DataType = DownloadData.EDataType.BUNDLE;
		_Bundles[nNumb]._Name = "MusicAndSfx";
		_Bundles[nNumb++]._Url = "file://c:/AssetBundles/MusicAndSfx.assetbundle";
	}
}
