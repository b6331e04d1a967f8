/*
 * Downloads the entries listed in _Bundles one after another and shows per-file and total progress
 * while it runs. CheckNotCachedDownloads has to run before the YES button, because it points
 * m_nCurrURL at the first entry that is not yet on the device. LoadBundle then starts an
 * AssetBundleLoader coroutine for that index. EvSceneDidLoad moves on to the next index until the
 * list is done. EvSceneFailLoad stops the chain and shows an error. NO cancels a running download,
 * and EvEndHiding restores the start state for the next showing.
 */
using UnityEngine;

///<summary>
/// Dialog for download Unity online stream
///</summary>

public class DialogDownload : TDialog 
{
	public string 			_TextStartDownload;
	public string 			_TextAllDownloaded;
	public MeshRenderer     _BtnYes;
	public MeshRenderer     _BtnNo;
	public TextMesh			_StartTextMesh;
	public TextMesh			_DownloadTextMesh;

	[System.Serializable]
	public class DownloadData
	{
		public enum EDataType
		{
			BUNDLE	= 0,
			SCENE	= 1
		}
		
		public EDataType		_DataType;
		public string			_Name;
		public string			_Url;
	}
	
	public DownloadData[]	_Bundles;
	
	bool					m_bIsDownloading		= false;
	bool 					m_bAllDownloaded		= false;
	WWW						m_COWWW;
    bool					m_bError;
    string					m_strError;
    /// <summary>
    /// Index of the entry being loaded. It stays -1 until CheckNotCachedDownloads sets it, and
    /// LoadBundle uses it directly as an index into _Bundles.
    /// </summary>
    int						m_nCurrURL              = -1;
    float					m_fProgress;
	
	bool					m_bNotCached		    = false;
	
    public static event System.Action EventEndHiding;
    /// <summary>
    /// Each time the dialog is shown it switches back to the start prompt and hides the progress
    /// text.
    /// </summary>
    public override bool Visible { get { return base.Visible; } 
        set 
        { 
            base.Visible = value;
            if (value)
            {
                _StartTextMesh.gameObject.active = true;
                _DownloadTextMesh.gameObject.active = false;
            }
        } 
    }

    void Update()
    {
		// While the dialog is active, Escape does the same as the NO button, including cancelling
		// a running download.
		if (Input.GetKeyUp(KeyCode.Escape) && IsActive)
			ButtonPressed("NO");
		
        // The progress text needs the live WWW, which is only there after EvDownloadStarted has
        // run and until a finish or failure clears it.
        if (m_bIsDownloading && m_bError == false && m_COWWW != null)
        {
            // The total counts each finished file as a whole share. For example, with 2 entries,
            // m_nCurrURL = 1 and progress 0.5, it shows "File 2/2 : 50%" and a total of (1 + 0.5)
            // * 100 / 2 = 75%.
            _DownloadTextMesh.text = "File " + (m_nCurrURL+1) + "/" + _Bundles.Length + " : " + (int)(m_COWWW.progress*100) + "%" + "\nTotal : " + (int)(((m_nCurrURL + m_COWWW.progress) *100) / _Bundles.Length) + "%"; 
        }
	}
	
	protected override void ButtonPressed(string strName)
	{
		switch (strName)
		{
			case "YES":
				if (!m_bIsDownloading)
				{
					if (!m_bAllDownloaded)
					{
	                    m_bIsDownloading = true;
	                    m_bError = false;
						
                        _BtnYes.renderer.enabled = false;
						
						_StartTextMesh.gameObject.active = false;
     		            _DownloadTextMesh.gameObject.active = true;

                        // Starts at the first uncached entry that CheckNotCachedDownloads found,
                        // not at index 0.
                        LoadBundle(m_nCurrURL);
					} else
					{
						// This branch runs after a finished or failed run has set
						// m_bAllDownloaded, so YES only closes the dialog.
						Visible = false;
					}
                }
                break;

            case "NO":
                if (!m_bIsDownloading) Visible = false; else
                {
                    // Moving the index to the last entry means a late EvSceneDidLoad would take
                    // its finishing branch rather than start another load.
                    m_nCurrURL = _Bundles.Length - 1;

                    StopAllCoroutines();

                    // Only a request that is still running is disposed. A finished one is left as
                    // it is.
                    if (m_COWWW != null && m_COWWW.isDone == false)
					{	
						m_COWWW.Dispose();
						m_COWWW = null;
					}
					
					m_bIsDownloading = false;
					
					Visible = false;
                }
                break;
        }
	}
	
	public bool CheckNotCachedDownloads()
    {
		m_bNotCached = false;
		for (int i = 0; i < _Bundles.Length; i++)
		{
			// && binds tighter than ||, so this reads as (scene and not cached) or (bundle and not
			// present). The version 1 here matches the version LoadBundle passes to LoadScene.
			// With an empty list it returns false and leaves m_nCurrURL unchanged.
			if (_Bundles[i]._DataType == DownloadData.EDataType.SCENE && Caching.IsVersionCached(_Bundles[i]._Url, 1) == false ||
				_Bundles[i]._DataType == DownloadData.EDataType.BUNDLE && AssetBundleLoader.IsBundleExist(_Bundles[i]._Name) == false)
			{
				m_bNotCached = true;
				m_nCurrURL = i;
				break;
			}
		}
		return m_bNotCached;
	}
	
    public override void EvEndHiding()
    {
        base.EvEndHiding();
		
        _BtnYes.renderer.enabled = true;			
		_BtnNo.renderer.enabled = true;
		
		_StartTextMesh.gameObject.active = true;
		_DownloadTextMesh.gameObject.active = false;
		
		_StartTextMesh.text = _TextStartDownload;
		
		m_bAllDownloaded = false;
		
		if (EventEndHiding != null)
			EventEndHiding();
    }
	
    /// <summary>
    /// Used as the success callback for both kind of entries. It moves on to each following entry
    /// in order and does not check the cache again here.
    /// </summary>
    void EvSceneDidLoad (AssetBundle coBundle, string strName)
	{
		++m_nCurrURL;
		
		if (m_nCurrURL < _Bundles.Length)
        {
			// Loaded bundles are unloaded before the next download starts.
			AssetBundleLoader.UnloadAll();
	        LoadBundle(m_nCurrURL);
		}
		else 
		{
			m_COWWW = null;
			
			AssetBundleLoader.UnloadAll();
			
			_StartTextMesh.gameObject.active = true;
			_DownloadTextMesh.gameObject.active = false;
			_StartTextMesh.text = _TextAllDownloaded;
			
			_BtnYes.renderer.enabled = true;
			_BtnNo.renderer.enabled = false;
			
			m_bAllDownloaded = true;
			
			m_bIsDownloading = false;
		}
	}
	
	void EvSceneFailLoad (string strError)
	{
		// Makes Update stop overwriting the error text with progress.
		m_bError = true;
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
			m_strError = "No internet connection !";
		else
			m_strError = "Unable to connect !";
		
		_DownloadTextMesh.text = m_strError;
		
		m_COWWW = null;
		
		_BtnNo.renderer.enabled = false;
		_BtnYes.renderer.enabled = true;
		
		// Marks the run as over so that the next YES just hides the dialog.
		m_bAllDownloaded = true;
		
		m_bIsDownloading = false;
	}
	
	/// <summary>
	/// Receives the WWW that the loader created, so Update can read its progress and NO can dispose
	/// it.
	/// </summary>
	void EvDownloadStarted (WWW coWWW)
	{
		m_COWWW = coWWW;
	}
	
	void LoadBundle (int nIndex)
	{
		// Scene entries go through LoadScene with version 1. All other entries go through
		// DownloadBundle.
		if (_Bundles[nIndex]._DataType == DownloadData.EDataType.SCENE)
			StartCoroutine(AssetBundleLoader.LoadScene(_Bundles[nIndex]._Name, _Bundles[nIndex]._Url, 1, EvSceneDidLoad, EvSceneFailLoad, EvDownloadStarted));
		else
			StartCoroutine(AssetBundleLoader.DownloadBundle(_Bundles[nIndex]._Name, _Bundles[nIndex]._Url, true, EvSceneDidLoad, EvSceneFailLoad, EvDownloadStarted));
	}
	
	[ContextMenu("Init URL's")]
	public void InitURL()
	{
		// Editor context-menu helper. It replaces _Bundles with two scene entries, each named and
		// addressed from a group number and a stage number.
		int nCount = 2;
		_Bundles = new DownloadData[nCount];
		for (int i = 0; i < nCount; i++)
			_Bundles[i] = new DownloadData();
		
		int nIndex = 0;
		for (int nGroup = 0; nGroup <= 0; nGroup++)
		{
			for (int nStage = 1; nStage <= 2; nStage++)
			{
				_Bundles[nIndex]._DataType = DownloadData.EDataType.SCENE;
				_Bundles[nIndex]._Name = "Stage" + nGroup + "." + nStage;
				_Bundles[nIndex]._Url = "file://c:/AssetBundles/Stage" + nGroup + "." + nStage + ".assetbundle";
				nIndex++;
			}
		}
	}
}
