/*
 * Keeps a lazily grown pool of AudioSources cloned from one prefab for a single sound id, capped
 * at MaxInstances. Play reuses the first source that is not playing and clones a new one only when
 * all are busy. Once the pool is full and every source is busy, the request is silently dropped.
 * New clones are parented under SoundManager.instance, so that manager must exist before the first
 * Play.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SfxData
{
	public GameObject Sfx;
	public SoundManager.ESoundID SfxId;
	public int MaxInstances = 10;
	
	private List<AudioSource> m_vSounds = new List<AudioSource>();
	
	public SfxData()
	{
		MaxInstances = 10;
	}

	public void Play()
	{
		for(int i=0; i<m_vSounds.Count; i++)
		{
			if(m_vSounds[i].isPlaying == false)
			{
				// Pitch is reset because a reused source may still hold the pitch from an earlier
				// Play(fPitch).
				m_vSounds[i].pitch = 1.0f;
				m_vSounds[i].Play();
				return;
			}
		}

		AddInstance(true);
	}
	
	public void Play(float fPitch)
	{
		for(int i=0; i<m_vSounds.Count; i++)
		{
			if(m_vSounds[i].isPlaying == false)
			{
				m_vSounds[i].pitch = fPitch;
				m_vSounds[i].Play();
				return;
			}
		}

		AddInstance(true, fPitch);
	}
	
	private void AddInstance(bool bPlay)
	{
		if(m_vSounds.Count < MaxInstances)
		{
			// Only the first AudioSource found in the clone's hierarchy is kept; the cloned root
			// stays in the scene and is reachable only through this source.
			AudioSource pSound = ((Object.Instantiate(Sfx) as GameObject).GetComponentInChildren(typeof(AudioSource)) as AudioSource);
			pSound.transform.parent = SoundManager.instance.transform;
			
			if(bPlay == true)
			{
				pSound.Play();
			}
			
			m_vSounds.Add(pSound);
		}
	}
	
	private void AddInstance(bool bPlay, float fPitch)
	{
		if(m_vSounds.Count < MaxInstances)
		{
			AudioSource pSound = ((Object.Instantiate(Sfx) as GameObject).GetComponentInChildren(typeof(AudioSource)) as AudioSource);
			pSound.transform.parent = SoundManager.instance.transform;
			pSound.pitch = fPitch;
			
			if(bPlay == true)
			{
				pSound.Play();
			}
			
			m_vSounds.Add(pSound);
		}
	}
	
	public void StopAllSounds()
	{
		for(int i=0; i<m_vSounds.Count; i++)
		{
			m_vSounds[i].Stop();
		}
	}
	
	/// <summary>
	/// Stops just the first playing instance it finds, leaving any others running.
	/// </summary>
	public void StopSound()
	{
		for(int i=0; i<m_vSounds.Count; i++)
		{
			if(m_vSounds[i].isPlaying == true)
			{
				m_vSounds[i].Stop();
				return;
			}
		}
	}
};
