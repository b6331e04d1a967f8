/*
 * On wake, sets every animation state's playback speed and normalized start time from the two
 * fields; for example, 0.5 starts each clip halfway through.
 */
using UnityEngine;

public class AnimationPlaybackSetup : MonoBehaviour {
	
	public float _AnimationNormalizedTime;
	public float _AnimationSpeed			= 1;
	
	void Awake()
	{
		foreach (AnimationState state in animation) 
		{
		    state.speed				= _AnimationSpeed;
			state.normalizedTime	= _AnimationNormalizedTime;
		}
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
