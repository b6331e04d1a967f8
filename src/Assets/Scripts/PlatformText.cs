/*
 * On Mac and Windows players, web players and editors, replaces the TextMesh text with _TextMacPC;
 * on every other platform the authored text stays.
 */
using UnityEngine;

public class PlatformText : MonoBehaviour
{
	public string _TextMacPC;

	public TextMesh _TextMesh;

	private void Awake()
	{
		if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.WindowsEditor)
		{
			this._TextMesh.text = this._TextMacPC;
		}
	}
}
