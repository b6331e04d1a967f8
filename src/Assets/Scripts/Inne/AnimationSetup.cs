/*
 * On wake, sets every animation state to ClampForever, then applies each configured wrap mode to
 * the state found at that position in the animation's enumeration order.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Inne/AnimationSetup")]
public class AnimationSetup : MonoBehaviour {
	
	[System.Serializable]
	public class SetupData
	{
		public int				_AnimationIndex;
		public WrapMode			_WrapMode;
	}
	// component variables
	public SetupData[] 	_AnimationSetup;
	
	// variables
	private List<string>	m_strAnimName		= new List<string>();
	//-----------------------------
	//-----------------------------
	void Awake()
	{
		foreach (AnimationState state in animation) 
		{
		    state.wrapMode		= WrapMode.ClampForever;
			m_strAnimName.Add(state.name);
		}
		
		for( int i = 0; i < _AnimationSetup.Length; ++i )
		{
			// Indices past the number of states are skipped without notice.
			if( _AnimationSetup[i]._AnimationIndex < m_strAnimName.Count )
			{
				animation[ m_strAnimName[_AnimationSetup[i]._AnimationIndex] ].wrapMode	= _AnimationSetup[i]._WrapMode;
			}
			else
			{
				
			}
		}
	}
		
}
