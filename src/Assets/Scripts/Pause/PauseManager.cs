/*
 * Pauses and resumes the scene by turning off every enabled particle emitter, Animation and
 * MonoBehaviour that FindObjectsOfType returns, and by freezing every enabled trail renderer. Each
 * affected object is remembered in static collections. Resuming walks those collections, restores
 * each object that still exists and then empties them. Enable(true) pauses and Enable(false)
 * resumes, so the two calls must alternate. Clear forgets the records without restoring anything.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PauseManager
{
	/// <summary>
	/// Static records of the objects this class turned off, kept across calls until the matching
	/// resume or Clear.
	/// </summary>
	private static List<ParticleEmitter> m_vPausedEmitters = new List<ParticleEmitter>();
	private static List<Animation> m_vPausedAnimations = new List<Animation>();
	private static List<MonoBehaviour> m_vPausedScripts = new List<MonoBehaviour>();
	/// <summary>
	/// Maps each frozen trail to its original time so that resuming can put that time back.
	/// </summary>
	private static Dictionary<TrailRenderer,float> m_vPausedTrailes = new Dictionary<TrailRenderer,float>();

    /// <summary>
    /// Enable or disable game elements (animations, trailes, particles, scripts) to pause or resume overall game.
    /// </summary>
    public static void Enable(bool bEnable)
    {
        // The argument is inverted: true means pause, so each helper receives false and disables.
        EnableParticles(!bEnable);
        EnableAnimations(!bEnable);
        EnableScripts(!bEnable);
        EnableTrailes(!bEnable);
    }

    public static void Clear()
    {
        // Any object listed here when Clear runs stays disabled, since nothing re-enables it
        // later.
        m_vPausedAnimations.Clear();
        m_vPausedEmitters.Clear();
        m_vPausedScripts.Clear();
        m_vPausedTrailes.Clear();
    }

    private static void EnableParticles(bool bEnabled)
    {
        if (!bEnabled)
        {
            UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(ParticleEmitter));

            foreach (ParticleEmitter item in objs)
            {
                // Only components that are enabled now are recorded, so ones already off stay off
                // after resume.
                if (item.enabled)
                {
                    item.enabled = false;
                    m_vPausedEmitters.Add(item);
                }
            }
        }
        else
        {
            for (int i = m_vPausedEmitters.Count - 1; i >= 0; i--)
            {
                ParticleEmitter item = m_vPausedEmitters[i];
                // Unity objects destroyed while paused compare equal to null and are skipped.
                if (item != null)
                {
                    item.enabled = true;
                }
            }
            m_vPausedEmitters.Clear();
        }
    }

    private static void EnableAnimations(bool bEnabled)
    {
        if (!bEnabled)
        {
            UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(Animation));

            foreach (Animation item in objs)
            {
                if (item.enabled)
                {
                    item.enabled = false;
                    m_vPausedAnimations.Add(item);
                }
            }
        }
        else
        {
            for (int i = m_vPausedAnimations.Count - 1; i >= 0; i--)
            {
                Animation item = m_vPausedAnimations[i];
                if (item != null)
                {
                    item.enabled = true;
                }
            }
            m_vPausedAnimations.Clear();
        }
    }

    private static void EnableScripts(bool bEnabled)
    {
        if (!bEnabled)
        {
            UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour));

            foreach (MonoBehaviour item in objs)
            {
                // MonoBehaviours on layer 8 are left running during the pause.
                if (item.enabled && item.gameObject.layer != 8)
                {
                    item.enabled = false;
                    m_vPausedScripts.Add(item);
                }
            }
        }
        else
        {
            for (int i = m_vPausedScripts.Count - 1; i >= 0; i--)
            {
                MonoBehaviour item = m_vPausedScripts[i];
                if (item != null)
                {
                    item.enabled = true;
                }
            }
            m_vPausedScripts.Clear();
        }
    }

    private static void EnableTrailes(bool bEnabled)
    {
        if (!bEnabled)
        {
            UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(TrailRenderer));

            foreach (TrailRenderer item in objs)
            {
                if (item.enabled)
                {
                    m_vPausedTrailes.Add(item, item.time);
                    // A trail's time is how long its points live, so a huge value keeps the
                    // existing trail from fading while paused.
                    item.time = 100000000f;
                }
            }
        }
        else
        {  
            foreach (var trailRenderer in m_vPausedTrailes)
            {
                if (trailRenderer.Key != null)
                {
                    trailRenderer.Key.time = trailRenderer.Value;
                }
            }
            m_vPausedTrailes.Clear();
        }
    }
}
