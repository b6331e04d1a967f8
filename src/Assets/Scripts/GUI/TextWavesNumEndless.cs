/*
 * Endless-mode wave counter: shows how many waves have been activated, refreshed when a wave
 * starts entering and on a game restart, and shows " !" instead once WaveManager reports no waves
 * left.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/TextWavesNum")]
	public class TextWavesNumEndless : MonoBehaviour {
	
	// component variables
	public TextMesh _TextNumWaves;
	//-------------------------------------------------
	//-------------------------------------------------
	void Start()
	{
		
		_TextNumWaves.text	= WaveManager.instance.NumActivated.ToString();
		
		GameStatus.EventWaveStartedEntering	+= EvWaveActivated;
		Level.EventGameRestart				+= EvGameRestart;
	}
	//------------------------
	//------------------------
	void EvWaveActivated( Wave coWave )
	{
		//--------------------
		if( WaveManager.instance.NumWavesLeft > 0 )
		{
			_TextNumWaves.text	= WaveManager.instance.NumActivated.ToString();
		}
		else
		{
			_TextNumWaves.text	= " !";
		}
		//--------------------
	}
	//------------------------
	private void EvGameRestart()
	{
		_TextNumWaves.text	= WaveManager.instance.NumActivated.ToString();
	}
	//------------------------
	void OnDestroy()
	{
		// The handlers are removed on destroy, because the static events would otherwise keep
		// calling into this destroyed component.
		GameStatus.EventWaveStartedEntering	-= EvWaveActivated;
		Level.EventGameRestart				-= EvGameRestart;
	}
	
}
