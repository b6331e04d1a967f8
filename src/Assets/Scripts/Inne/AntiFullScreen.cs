/*
 * On the OS X player, keeps its object across scene loads and turns fullscreen off whenever it is
 * on; on other platforms it destroys its object.
 */
using UnityEngine;

public class AntiFullScreen : MonoBehaviour
{
	void Start ()
	{
	 if (Application.platform != RuntimePlatform.OSXPlayer) 
		 Destroy(gameObject);
	 
	 DontDestroyOnLoad(gameObject);
	}
	
	void Update() 
	{
		if (Screen.fullScreen) 
			Screen.fullScreen = false;
	}
}
