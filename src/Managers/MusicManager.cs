/*
 * Plays background music through one AudioSource as a state machine of stop, pause, play, fade-in
 * and fade-out. FadeOutFadeIn changes tracks: the current clip fades out, the queued clip is
 * swapped in at silence and faded in. In song mode the clips in _Songs rotate, each next one
 * starting _TimeFadeOut seconds before the current one ends. Boss events count bosses on stage,
 * switching to the ambient clip while any boss is present and back to the current song when none
 * is left.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{
    public enum EMusicType
    {
        SONG,
        AMBIENT
    }

    enum EState
    {
        STOP,
        PAUSE,
        PLAY,
        FADE_IN,
        FADE_OUT
    }

    public AnimationCurve _FadeInOutCurve = null;
    public float _TimeFadeIn = 2.0f;
    public float _TimeFadeOut = 1.0f;
    public float _Volume = 1.0f;
    public bool _FadeInOnAwake = true;
    public AudioClip _Ambient = null;
    public AudioClip[] _Songs = null;
    public float _AmbientVolume = 0.85f;
    public static MusicManager instance = null;
    
    private AudioSource m_COAudioSource = null;
    private EState m_eState = EState.STOP;
    private EMusicType m_eMusicType = EMusicType.SONG;
    private AudioClip m_CONextAudioClip = null;
    private float m_fFadeInOutTimer = 0.0f;
	private AudioListener m_COAudioListener;
    /// <summary>
    /// Bosses reported created minus killed; reset to zero when a kill brings it to zero or below.
    /// </summary>
    private int m_nBossesOnStage = 0;
    private float m_fCurrentVolume = 1.0f;
    private int m_nCurrentSongIndex = 0;

    public bool BossOnStage { get { return m_nBossesOnStage > 0; } }
    public AudioClip COInitClip { get { return _Songs[m_nCurrentSongIndex]; } }

    void Awake()
    {
        instance = this;
        m_COAudioSource = GetComponent<AudioSource>();

        // With no songs assigned, the AudioSource's own clip becomes the only song, so indexing
        // _Songs still yields a clip.
        if (_Songs.Length == 0)
        {
            _Songs = new AudioClip[1];
            _Songs[0] = m_COAudioSource.clip;
        }

        // MusicEnabled -1 mutes all audio, 0 plays the ambient clip, 1 plays songs; any other
        // value keeps the field defaults.
        int nMusicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1);

        switch (nMusicEnabled)
        {
            case -1:
                EnableSound(false);
                m_eMusicType = EMusicType.SONG;
                break;
            case 0:
                m_COAudioSource.clip = _Ambient;
                m_fCurrentVolume = _AmbientVolume;
                m_eMusicType = EMusicType.AMBIENT;
                break;
            case 1:
                m_eMusicType = EMusicType.SONG;
                m_fCurrentVolume = _Volume;
                break;
        }

        if (nMusicEnabled != -1)
        {
            m_COAudioSource.volume = m_fCurrentVolume;
            // Fades in only if the AudioSource is set to play on awake; otherwise it stays stopped
            // until Play, Resume or FadeIn.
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
        MonsterBoss.EventBossKilled += EvBossKilled;
        MonsterBoss.EventBossCreated += EvBossEntered;
    }

    void OnDestroy()
    {
        MonsterBoss.EventBossKilled -= EvBossKilled;
        MonsterBoss.EventBossCreated -= EvBossEntered;
    }

    // Update is called once per frame
    void Update()
    {
        // STOP and PAUSE disable the component so Update stops running until a play or fade call
        // enables it again.
        switch (m_eState)
        {
            case EState.FADE_IN:
                UpdateFadeIn();
                break;
            case EState.FADE_OUT:
                UpdateFadeOut();
                break;
            case EState.PAUSE:
                enabled = false;
                break;
            case EState.PLAY:
                UpdatePlay();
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
            m_eState = EState.PLAY;
            // Ambient playback needs no per-frame work once faded in; only song mode keeps
            // updating, for the track rotation.
            enabled = m_eMusicType == EMusicType.SONG;
        }
        // Example: with _TimeFadeIn 2, one second in evaluates the curve at 0.5, scaled by the
        // mode's volume.
        m_COAudioSource.volume = _FadeInOutCurve.Evaluate(m_fFadeInOutTimer / _TimeFadeIn) * m_fCurrentVolume;
    }

    void UpdateFadeOut()
    {
        // The timer counts down from _TimeFadeOut, so the curve is read from 1 back to 0.
        m_fFadeInOutTimer -= Time.deltaTime;
        if (m_fFadeInOutTimer <= 0.0f)
        {
            m_fFadeInOutTimer = 0.0f;
            enabled = false;

            m_COAudioSource.Stop();
            m_eState = EState.STOP;
            // A clip queued by FadeOutFadeIn replaces the stopped one and starts a fresh fade-in
            // at the mode's volume; without one the music stays stopped.
            if (m_CONextAudioClip != null)
            {
                m_COAudioSource.clip = m_CONextAudioClip;
                m_fCurrentVolume = m_eMusicType == EMusicType.AMBIENT ? _AmbientVolume : _Volume;
                m_CONextAudioClip = null;
                FadeIn();
            }
        }
        m_COAudioSource.volume = _FadeInOutCurve.Evaluate(m_fFadeInOutTimer / _TimeFadeOut) * m_fCurrentVolume;
    }

    void UpdatePlay()
    {
        if (m_eMusicType == EMusicType.SONG && _Songs.Length > 1)
        {
            // Starts the next track early enough for the fade-out to end with the clip. Example: a
            // 120 s clip with _TimeFadeOut 1 switches at 119 s; with three songs, index 2 wraps to
            // 0.
            if (m_COAudioSource.time >= (m_COAudioSource.clip.length - _TimeFadeOut))
            {
                m_nCurrentSongIndex++;
                if (m_nCurrentSongIndex >= _Songs.Length)
                {
                    m_nCurrentSongIndex = 0;
                }
                FadeOutFadeIn(_Songs[m_nCurrentSongIndex], EMusicType.SONG);
            }
        }
        else
        {
            // A single song or ambient mode has nothing to rotate, so updates stop.
            enabled = false;
        }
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
        // Only acts when paused or stopped; a fade in progress is left alone.
        if (m_eState == EState.PAUSE || m_eState == EState.STOP)
        {
            m_COAudioSource.volume = m_fCurrentVolume;
            m_COAudioSource.Play();
            m_eState = EState.PLAY;
            enabled = true;
        }
    }

    public void Play()
    {
        m_COAudioSource.volume = m_fCurrentVolume;
        m_COAudioSource.Play();
        m_eState = EState.PLAY;
        enabled = true;
    }

    public void Play(ulong delay)
    {
        m_COAudioSource.volume = m_fCurrentVolume;
        m_COAudioSource.Play(delay);
        m_eState = EState.PLAY;
        enabled = true;
    }

    /// <summary>
    /// From PLAY starts a full fade-out; from FADE_IN keeps the current loudness by rescaling the
    /// timer. For example, 1 s into a 2 s fade-in becomes 0.5 s left of a 1 s fade-out. Other
    /// states are unchanged. Any queued clip is cleared, so a follow-up clip must be queued after
    /// this call.
    /// </summary>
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
            m_eState = EState.FADE_OUT;
            m_fFadeInOutTimer = (m_fFadeInOutTimer / _TimeFadeIn) * _TimeFadeOut;
        }
        m_CONextAudioClip = null;
    }

    /// <summary>
    /// Does nothing when the requested clip shares the current clip's name and is already playing.
    /// If the source is stopped after FadeOut, the clip is swapped and faded in at once; otherwise
    /// it waits for the fade-out to end.
    /// </summary>
    public void FadeOutFadeIn(AudioClip coNextMusic, EMusicType eMusicType)
    {
        if (coNextMusic.name != m_COAudioSource.clip.name || m_eState != EState.PLAY)
        {
            m_eMusicType = eMusicType;
            FadeOut();
            if (m_eState == EState.STOP)
            {
                m_COAudioSource.clip = coNextMusic;
                m_fCurrentVolume = m_eMusicType == EMusicType.AMBIENT ? _AmbientVolume : _Volume;
                FadeIn();
            }
            else
            {
                m_CONextAudioClip = coNextMusic;
            }
        }
    }

    /// <summary>
    /// From STOP or PAUSE, starts playback at the curve's first value; from FADE_OUT, reverses the
    /// fade at the same relative point. Playing or fading in is left alone.
    /// </summary>
    public void FadeIn()
    {
        if (m_eState == EState.STOP || m_eState == EState.PAUSE)
        {
            m_eState = EState.FADE_IN;
            m_fFadeInOutTimer = 0.0f;
            m_COAudioSource.volume = _FadeInOutCurve.Evaluate(0.0f) * m_fCurrentVolume;
            m_COAudioSource.Play();
            enabled = true;

        }
        else if (m_eState == EState.FADE_OUT)
        {
            m_eState = EState.FADE_IN;
            m_fFadeInOutTimer = (m_fFadeInOutTimer / _TimeFadeOut) * _TimeFadeIn;
        }
    }

    public bool IsPlaying()
    {
        return m_COAudioSource.isPlaying;
    }

    /// <summary>
    /// Only sets the clip and volume; nothing plays until Play or a fade call.
    /// </summary>
    public void LoadAmbient()
    {
        m_COAudioSource.clip = _Ambient;
        m_fCurrentVolume = _AmbientVolume;
    }

    public void LoadMusic()
    {
        m_COAudioSource.clip = _Songs[m_nCurrentSongIndex];
        m_fCurrentVolume = _Volume;
    }

    /// <summary>
    /// When the last boss dies, returns to the current song only if MusicEnabled is 1; the count is
    /// then set to zero so extra kill events cannot push it negative.
    /// </summary>
    public void EvBossKilled(MonsterBoss coBoss)
    {
        m_nBossesOnStage--;
        if (m_nBossesOnStage <= 0)
        {
            int nMusicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1);
            if (nMusicEnabled == 1)
            {
                FadeOutFadeIn(_Songs[m_nCurrentSongIndex], EMusicType.SONG);
            }
            m_nBossesOnStage = 0;
        }
    }

    /// <summary>
    /// Only the first boss switches to the ambient clip; later bosses only raise the count.
    /// </summary>
    public void EvBossEntered(MonsterBoss coBoss)
    {
        m_nBossesOnStage++;
        if (m_nBossesOnStage == 1)
        {
            int nMusicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1);
            if (nMusicEnabled == 1)
            {
                FadeOutFadeIn(_Ambient, EMusicType.AMBIENT);
            }
        }
    }

    /// <summary>
    /// With a boss on stage, resets the count and returns to the current song only if MusicEnabled
    /// is 1. Otherwise MusicEnabled 1 gets the current song and any other value gets the ambient
    /// clip.
    /// </summary>
    public void EvRestartStage()
    {
        if (m_nBossesOnStage > 0)
        {
            int nMusicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1);
            if (nMusicEnabled == 1)
            {
                FadeOutFadeIn(_Songs[m_nCurrentSongIndex], EMusicType.SONG);
            }
            m_nBossesOnStage = 0;
        }
        else
        {
            int nMusicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1);
            if (nMusicEnabled == 1)
            {
                FadeOutFadeIn(_Songs[m_nCurrentSongIndex], EMusicType.SONG);
            }
            else
            {
                FadeOutFadeIn(_Ambient, EMusicType.AMBIENT);
            }
        }
    }

    /// <summary>
    /// Sets the global AudioListener volume, which silences every sound, not just this manager's
    /// music.
    /// </summary>
    public void EnableSound(bool bEnabled)
    {
        if (bEnabled)
        {
            AudioListener.volume = 1.0f;
        }
        else
        {
            AudioListener.volume = 0.0f;
        }
    }
}
