/*
 * Wraps an AudioSource with play, pause and stop calls, plus fades driven by animation curves.
 * Update runs only while a fade is in progress; every other state disables the component. A fade
 * that is reversed partway keeps its relative progress.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundEffects : MonoBehaviour
{
	enum EState
	{
		STOP = 0,
		PAUSE,
		PLAY,
		FADE_IN,
		FADE_OUT
	}

	public float _TimeFadeIn = 2.0f;
	public float _TimeFadeOut = 1.0f;
	public float _Volume = 1.0f;
	public bool _FadeInOnAwake = true;

	public AnimationCurve _FadeInCurve;
	public AnimationCurve _FadeOutCurve;

	AudioSource m_COAudioSource;
	EState m_eState;
	float m_fFadeInOutTimer;

	void Awake()
	{
		m_COAudioSource = GetComponent<AudioSource>();
		m_COAudioSource.volume = _Volume;
		// When playOnAwake is off, the state stays at its default, STOP.
		if (m_COAudioSource.playOnAwake)
		{
			if (_FadeInOnAwake)
			{
				FadeIn();
			}
			else
			{
				m_eState = EState.PLAY;
			}
		}
	}

	void Update()
	{
		switch (m_eState)
		{
		case EState.FADE_IN:
			UpdateFadeIn();
			break;

		case EState.FADE_OUT:
			UpdateFadeOut();	
			break;

		// Non-fading states turn Update off until FadeIn or FadeOut enables it again.
		case EState.PAUSE:
			enabled = false;
			break;

		case EState.PLAY:
			enabled = false;
			break;

		case EState.STOP:
			enabled = false;
			break;
		}
	}

	void UpdateFadeIn()
	{
		m_fFadeInOutTimer += Time.deltaTime;
		if (m_fFadeInOutTimer >= _TimeFadeIn)
		{
			m_fFadeInOutTimer = _TimeFadeIn;
			enabled = false;
			m_eState = EState.PLAY;
		}

		// The curve is sampled at the elapsed fraction, from 0 to 1.
		m_COAudioSource.volume = _FadeInCurve.Evaluate(m_fFadeInOutTimer / _TimeFadeIn);
	}

	void UpdateFadeOut()
	{
		m_fFadeInOutTimer -= Time.deltaTime;
		if (m_fFadeInOutTimer <= 0.0f)
		{
			m_fFadeInOutTimer = 0.0f;
			enabled = false;
			m_COAudioSource.Stop();
			m_eState = EState.STOP;
		}

		// The timer counts down from _TimeFadeOut, so the curve is sampled from 1 down to 0.
		m_COAudioSource.volume = _FadeOutCurve.Evaluate(m_fFadeInOutTimer / _TimeFadeOut);
	}

	public void Stop()
	{
		m_COAudioSource.Stop();
		m_eState = EState.STOP;
	}
	public void Pause()
	{
		m_COAudioSource.Pause();
		m_eState = EState.PAUSE;
	}
	public void Resume()
	{
		if (m_eState == EState.PAUSE || m_eState == EState.STOP)
		{
			m_COAudioSource.volume = _Volume;
			m_COAudioSource.Play();
			m_eState = EState.PLAY;
		}
	}
	public void Play() 
	{
		m_COAudioSource.volume = _Volume;
		m_COAudioSource.Play();
		m_eState = EState.PLAY;
	}
	public void Play(ulong delay) 
	{
		m_COAudioSource.volume = _Volume;
		m_COAudioSource.Play(delay);
		m_eState = EState.PLAY;
	}
	public void FadeOut()
	{
		if (m_eState == EState.PLAY)
		{
			m_eState = EState.FADE_OUT;
			m_fFadeInOutTimer = _TimeFadeOut;
			enabled = true;
		}
		else if (m_eState == EState.FADE_IN)
		{
			//skalowanie jesli generalnie wyjdzie za wczesnie
			m_eState = EState.FADE_OUT;
			// For example, fade-in 2 s and fade-out 1 s: 1 s into the fade-in gives a timer of
			// 0.5, so the fade-out starts halfway. The component is already enabled during the
			// fade-in.
			m_fFadeInOutTimer = m_fFadeInOutTimer / _TimeFadeIn * _TimeFadeOut;
		}
	}
	public void FadeIn()
	{
		if (m_eState == EState.STOP || m_eState == EState.PAUSE)
		{
			m_eState = EState.FADE_IN;
			m_fFadeInOutTimer = 0.0f;
			m_COAudioSource.volume = _FadeInCurve.Evaluate(0.0f);
			m_COAudioSource.Play();
			enabled = true;
		}
		else if (m_eState == EState.FADE_OUT)
		{
			//skalowanie jesli generalnie wyjdzie za wczesnie
			m_eState = EState.FADE_IN;
			// Same rescaling in reverse: 0.5 s left of a 1 s fade-out becomes 1 s into a 2 s
			// fade-in.
			m_fFadeInOutTimer = m_fFadeInOutTimer / _TimeFadeOut * _TimeFadeIn;
		}
	}

	public bool IsPlaying()
	{
		return m_COAudioSource.isPlaying;
	}
}
