/*
 * Cycles a sprite sheet through all _FramesX times _FramesY frames at _FrameTime each, holding on
 * _PauseFrame for a random time between _MinPauseTime and _MaxPauseTime.
 */
using UnityEngine;

public class AnimationSpioch : MonoBehaviour {
	
	public int _FramesX						= 1;
	public int _FramesY						= 1;
	public float _FrameTime					= 1;
	public float _MinPauseTime 				= 0.0f;
	public float _MaxPauseTime 				= 1.0f;
	public int _PauseFrame		 			= 1;
	
	private int _CurrentFrame 				= 1;
	private float _NextFrameAt				= 1;
	private float _ScaleX					= 1;
	private float _ScaleY					= 1;
	
	//------------------------
	void Start () {
		_ScaleX			= 1f / _FramesX;
		_ScaleY			= 1f / _FramesY;
		renderer.material.mainTextureScale = new Vector2 (_ScaleX, _ScaleY);
		_NextFrameAt	= Time.time + _FrameTime;
		// Starting one frame before the pause frame makes the first step land on it.
		_CurrentFrame	= _PauseFrame-1;
	}
	//------------------------
	void Update () {
		
		
		if(Time.time > _NextFrameAt )
		{
			_CurrentFrame ++;
			_CurrentFrame %= (_FramesX*_FramesY);
			
			 _NextFrameAt	=  	(_CurrentFrame == _PauseFrame ?	 
								Time.time + Random.Range(_MinPauseTime,_MaxPauseTime) :
								Time.time + _FrameTime);
			
			MoveTexture();
		}
  	}
	//------------------------
	void MoveTexture()
	{
		
		float u				= 	(_CurrentFrame % _FramesX) * _ScaleX;
		// Rows are flipped so that frame 0 is the top-left tile: with 4 by 2 frames, frame 5 gives
		// u 0.25 and v 0.
		float v				= 	(_FramesY - 1 - _CurrentFrame / _FramesX) * _ScaleY;
		
		renderer.material.mainTextureOffset	= new Vector2 (u, v);
	}
}
