/*
 * Shows the level's wave count on a TextMesh: the total at start and after a restart, then the
 * number of waves left each time a wave starts emitting, or " !" once none remain.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/TextWavesNum")]
public class TextWavesNum : MonoBehaviour {
	
	// component variables
	public TextMesh _TextNumWaves;
	//-------------------------------------------------
	//-------------------------------------------------
	void Start()
	{
		_TextNumWaves.text	= WaveManager.instance.NumWaves.ToString();
		
		Wave.EventWaveStartedEmiting	+= EvWaveActivated;
		Level.EventGameRestart			+= EvGameRestart;
	}
	//------------------------
	//------------------------
	void EvWaveActivated( Wave coWave )
	{
		//--------------------
		if( WaveManager.instance.NumWavesLeft > 0 )
		{
			_TextNumWaves.text	= WaveManager.instance.NumWavesLeft.ToString();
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
		_TextNumWaves.text	= WaveManager.instance.NumWaves.ToString();
	}
	//------------------------
	void OnDestroy()
	{
		// The handlers are removed on destroy, because the static events would otherwise go on
		// calling into this destroyed component.
		Wave.EventWaveStartedEmiting	-= EvWaveActivated;
		Level.EventGameRestart			-= EvGameRestart;
	}
}
