/*
 * Runs the loading screen. Start chooses which scene to load asynchronously from stored prefs, and
 * Update advances the shared loading-screen progress. When no stage name is stored, it loads the
 * main menu, or for a saved game it stores the saved stage name and goes through "GUIpanel". Other
 * 3D stages also pass through GUIpanel, while the four listed menu-style names load directly.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Inne/LoadingTexts")]
public class LoadingTexts : MonoBehaviour 
{
	private string					m_StageName;
	private AsyncOperation			m_AsyncOperation;   
    private bool 					m_bLoadingStage;
	
	void Start () 
	{
		GUILoadingScreen2.instance.LoadingProgress = 0.0f;
		LoadLevel();
	}
	
	
	private void LoadLevel()
	{
		m_StageName = SecurePrefs.GetString( "LoadingStageName", string.Empty );
		
		//menu z poprzedniej sceny
		if (m_StageName.Length==0)
		{		
			if (SecurePrefs.GetInt( "IsSaveGame", 0 ) == 0)
			{
				m_AsyncOperation = Application.LoadLevelAsync( "MainMenu3D" );
				GUILoadingScreen2.instance.SetVisible();	
			}else
			{
 				GUILoadingScreen2.instance.SetVisible();           
                
                m_bLoadingStage = true;
				// Copies the saved stage into LoadingStageName before loading GUIpanel, falling
				// back to MainMenu3D.
				SecurePrefs.SetString( "LoadingStageName", SecurePrefs.GetString( "SaveGameStageName", "MainMenu3D" ) );
				m_AsyncOperation = Application.LoadLevelAsync(  "GUIpanel" );
				// Clears StageLoaded before GUIpanel starts.
				SecurePrefs.DeleteKey( "StageLoaded" );				
			}
		}		
		else
		//wczytywanie innej sceny 3D
		{
			GUILoadingScreen2.instance.SetVisible();
			
			//to sa tylko sceny 3D
			if (m_StageName!= "Progress" && m_StageName != "MainMenu3D" && m_StageName!= "Planeta" && m_StageName != "EndGame")
			{
                m_bLoadingStage = true;
				m_AsyncOperation = Application.LoadLevelAsync(  "GUIpanel" );
				SecurePrefs.DeleteKey( "StageLoaded" );
			}
			else
			{
				m_AsyncOperation = Application.LoadLevelAsync(  m_StageName );
			}				
		}
	}
	
	void Update () 
	{
		if (m_bLoadingStage)
        {
            // On the GUIpanel path the bar stops at 0.2, reached after two frames from zero.
            float fProgress = GUILoadingScreen2.instance.LoadingProgress + 0.1f;
			if (fProgress > 0.2f)
				fProgress = 0.2f;
			
			GUILoadingScreen2.instance.LoadingProgress = fProgress;				 
        }
        else
        {
            // Otherwise the bar gains 0.2 per frame and is full after five frames, or at once when
            // the operation reports done. It does not follow the real progress.
            float fProgress = GUILoadingScreen2.instance.LoadingProgress + 0.2f;
			if (m_AsyncOperation.isDone || fProgress > 1.0f)
				fProgress = 1.0f;
			
			GUILoadingScreen2.instance.LoadingProgress = fProgress;
        }
			
	}
}
