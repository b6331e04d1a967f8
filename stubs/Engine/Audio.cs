// Stand-in for Unity (UnityEngine): audio clips, sources and the listener; nothing sounds, but a source plays for its clip's length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		// Not Unity's signature: the start makes blank clips of a given length.
		public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		private static readonly List<AudioSource> s_All = new List<AudioSource>();
		private AudioClip m_Clip;
		private bool m_bPlaying, m_bPaused, m_bWasLive;
		private float m_fTime, m_fDelay;

		public AudioSource() { s_All.Add(this); }

		public AudioClip clip
		{
			get { return m_Clip; }
			set { if (m_Clip != value) { m_bPlaying = m_bPaused = false; m_fTime = 0; } m_Clip = value; }
		}
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get { return m_fTime; } set { m_fTime = Math.Max(0f, Math.Min(value, m_Clip != null ? m_Clip.length : 0f)); } }
		public bool isPlaying { get { AutoPlay(); return m_bPlaying && !m_bPaused; } }

		// After Pause, Play resumes; otherwise it starts the clip from the beginning.
		public void Play()
		{
			AutoPlay();
			if (!IsLive) { Debug.LogWarning("Can not play a disabled audio source (" + (m_GameObject != null ? m_GameObject.name : "") + ")"); return; }
			if (m_Clip == null) { m_bPlaying = m_bPaused = false; return; }
			if (m_bPaused && m_bPlaying) { m_bPaused = false; return; }
			m_bPlaying = true;
			m_bPaused = false;
			m_fTime = m_fDelay = 0;
		}
		// The delay is in samples at 44.1 kHz.
		public void Play(ulong delay) { Play(); if (m_bPlaying) m_fDelay = delay / 44100f; }
		public void Stop() { AutoPlay(); m_bPlaying = m_bPaused = false; m_fTime = m_fDelay = 0; }
		public void Pause() { AutoPlay(); if (m_bPlaying) m_bPaused = true; }

		private bool IsLive { get { return this && m_bEnabled && m_GameObject != null && m_GameObject.m_bActive && !m_GameObject.m_bPrefab; } }

		// playOnAwake: the source plays each time it becomes active and enabled; it stops when it no longer is.
		private void AutoPlay()
		{
			if (m_bWasLive || !IsLive) return;
			m_bWasLive = true;
			if (playOnAwake) Play();
		}

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			base.CopyFrom(source, remap);
			m_bPlaying = m_bPaused = m_bWasLive = false;
			m_fTime = m_fDelay = 0;
		}

		// Called once a frame with the scaled delta time.
		internal static void StepAll(float dt)
		{
			s_All.RemoveAll(s => !s);
			foreach (AudioSource s in s_All.ToArray())
			{
				if (!s || s.m_GameObject == null || s.m_GameObject.m_bPrefab) continue;
				if (!s.IsLive)
				{
					if (s.m_bWasLive) { s.m_bWasLive = false; s.m_bPlaying = s.m_bPaused = false; s.m_fTime = s.m_fDelay = 0; }
					continue;
				}
				s.AutoPlay();
				if (!s.m_bPlaying || s.m_bPaused || AudioListener.pause) continue;
				float step = dt;
				if (s.m_fDelay > 0)
				{
					s.m_fDelay -= dt;
					if (s.m_fDelay > 0) continue;
					step = -s.m_fDelay;
					s.m_fDelay = 0;
				}
				float len = s.m_Clip ? s.m_Clip.length : 0f;
				if (len <= 0) { s.m_bPlaying = false; s.m_fTime = 0; continue; }
				s.m_fTime += step * s.pitch;
				if (s.m_fTime >= len || s.m_fTime < 0)
				{
					if (s.loop) s.m_fTime = ((s.m_fTime % len) + len) % len;
					else { s.m_bPlaying = false; s.m_fTime = 0; }
				}
			}
		}
	}
}
