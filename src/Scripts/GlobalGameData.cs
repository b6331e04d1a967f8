using UnityEngine;

/// <summary>
/// Global Game Data
/// Dane dostepne zawsze z dowolnej sceny.
/// </summary>
public class GlobalGameData : MonoBehaviour
{
	static public GlobalGameData instance;
	private static bool m_initialized;
	
					
	private string m_strLoadedStageName;	
	
	public string LoadedStageName
	{
		get
		{
			return m_strLoadedStageName;
		}

		set
		{
			m_strLoadedStageName = value;	
		}
	}

	
	// In this example GlobalGameData is created before the first scene is loaded,
    // but if it were created when the first scene was loaded the game object will be destroyed when we change to any new scene.
    // To prevent this we mark it as DontDestroyOnLoad and once it is there we never create another instance.
	public static void Initialize()
	{
		if (m_initialized)
		{
			return;
		}
		m_initialized = true;

		GameObject go = new GameObject("OpenFeint");
	 	instance = go.AddComponent<GlobalGameData>();	
		DontDestroyOnLoad(go);
	}
	
	void Awake()
	{
		// An existing instance wins. A later component neither replaces it nor registers itself.
		if (instance != null)
			return;
	
		instance = this;
		// Keeps a later Initialize call from creating a second persistent object.
		m_initialized = true;
		DontDestroyOnLoad(gameObject);
	}
}
