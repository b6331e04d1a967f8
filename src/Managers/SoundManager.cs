/*
 * Central point through which game code plays and stops sound effects by ESoundID. Awake publishes
 * the component as the static instance and indexes the inspector-filled Sounds array by each
 * entry's SfxId. Play and stop calls look up that id and forward to the matching SfxData pool. A
 * second manager only logs a message and then replaces the instance.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Sound/SoundManager")]
public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Unity serializes enum fields by numeric value, so inserting a member before existing ones
	/// shifts the SfxId of every serialized entry after it; new members belong at the end.
	/// </summary>
	public enum ESoundID
	{
		DADDY_NORMAL_ENTER_STAGE,
		DADDY_FAST_ENTER_STAGE,
		DADDY_SLOW_ENTER_STAGE,
		TOWER_DROP,
		TOWER_SHOOT_RED_SLOW,
		TOWER_SHOOT_RED_BLUE,
		TOWER_SHOOT_RED_GASS,
		TOWER_SHOOT_BLUE_V_FAST,
		TOWER_SHOOT_BLUE_TESLA,
		TOWER_SHOOT_BLUE_LASER,
		ENEMY_NORMAL_HIT,
		ENEMY_FAST_HIT,
		ENEMY_SLOW_HIT,
		ENEMY_BOSS_HIT,
		ENEMY_BOSS_LAUGH,
		ENEMY_NORMAL_DIE,
		ENEMY_FAST_DIE,
		ENEMY_SLOW_DIE,
		ENEMY_BOSS_DIE,
		STAGE_LOST,
		STAGE_WIN,
		STAGE_PERFECT_WIN,
		STAGE_COIN_DROP,
		STAGE_COIN_TAKE,
		STAGE_GEM_TAKE,
		STAGE_TOWER_MENU_SHOW,
		PLANET_DIPLODOK_TURN,
		
		TOWER_UPGRADE,
		START_POWER_UP,
		GEM_TAKE_MONSTER,
		ENEMY_BOSS_HIT_2,
		ENEMY_BOSS_HIT_3,
		TOWER_SHOOT_TWIN,
		
		GENERAL_BORN,
		GENERAL_UPGRADE,
		
		DADDY_NORMAL_WALK,
		DADDY_FAST_WALK,
		DADDY_SLOW_WALK,
		
		TOWER_PLACE_SHOW,
		
		TOWER_BORN,
		POWERUP_TAKE,
		GEM_DROPED,
		STAGE_MENU_TOWER_NOT_ACTIVE,
		STAGE_MENU_TOWER_ACTIVE,
		STAGE_MENU_TOWER_JUST_ACTIVE,
		STAGE_POWERUP_DROP,
		POWERUP_START_EARTHQUAKE,
		METEOR_HIT_GROUND,
		
		DADDY_LEFT_LEG,
		DADDY_RIGHT_LEG,
		
		SILENCE,

		BOSS_LEFT_LEG,
		BOSS_RIGHT_LEG,

		TOWER_SELL,
		RENIFER_HIT,
		MONSTER_CREATE,
	}

	public SfxData[] Sounds;

	public static SoundManager instance;
	/// <summary>
	/// Gates only the two PlaySound overloads; the stop calls run regardless of this flag.
	/// </summary>
	public bool _Enabled = true;

	private Dictionary<ESoundID, SfxData> m_vHashSounds = new Dictionary<ESoundID, SfxData>();

	void Awake()
	{
		//instance
		if(instance != null)
			Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
		
		instance = this;

		for(int i = 0; i < Sounds.Length; ++i)
		{
			// Dictionary.Add throws on a duplicate key, so each SfxId may appear only once in
			// Sounds.
			m_vHashSounds.Add(Sounds[i].SfxId, Sounds[i]);
		}
	}

	public void PlaySound(ESoundID id)
	{
		// SILENCE never reaches the lookup, so it needs no entry; any other id missing from Sounds
		// throws KeyNotFoundException.
		if(_Enabled==true && id != ESoundID.SILENCE)
			m_vHashSounds[id].Play();
	}
	
	public void PlaySound(ESoundID id, float fPitch)
	{
		if(_Enabled==true && id != ESoundID.SILENCE)
			m_vHashSounds[id].Play(fPitch);
	}
	
	public void StopSound(ESoundID id)
	{
		// Unlike PlaySound, there is no SILENCE check here, so stopping SILENCE or any unlisted id
		// throws.
		m_vHashSounds[id].StopSound();
	}
	
	public void StopSounds(ESoundID id)
	{
		m_vHashSounds[id].StopAllSounds();
	}
	
	/// <summary>
	/// Walks the array rather than the dictionary; both hold the same entries after Awake.
	/// </summary>
	public void StopAllSounds()
	{
		for(int i=0; i<Sounds.Length; i++)
		{
			Sounds[i].StopAllSounds();
		}
	}
};
