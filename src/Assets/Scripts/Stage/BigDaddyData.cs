/*
 * Sound IDs for stage entry and walking; walking defaults to normal.
 */
using UnityEngine;

public class BigDaddyData : MonoBehaviour 
{
	public SoundManager.ESoundID		SfxStageEnter;
	public SoundManager.ESoundID		_SfxStageWalk = SoundManager.ESoundID.DADDY_NORMAL_WALK;
}
