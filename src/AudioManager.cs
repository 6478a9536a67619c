using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays the game's sounds on its own AudioSources: one BGM, CHANNEL_MAX channels each of SE, loop
/// SE and voice, one system SE and one system voice. Clips are loaded by file name from Resources
/// "bgm/", "se/", "voice/", "sysse/" and "sysvoice/&lt;sysvoiceCharaNo&gt;/". Fade times are in
/// milliseconds.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager mInstance;

    /// <summary>
    /// Mixer with the exposed volumes "BGMVolume", "SEVolume", "VOICEVolume", "ETCVolume" (dB).
    /// </summary>
    public static AudioMixer Mixer;

    /// <summary>
    /// Upper limits of the BGM and SE volume settings (linear, 0..1).
    /// </summary>
    public static float bgmMaxVol = 1f;
    public static float seMaxVol = 1f;

    /// <summary>
    /// Character whose system voice is used, 0..sysvoiceCharaMax.
    /// </summary>
    public static int sysvoiceCharaNo = 0;
    public static int sysvoiceCharaMax = 3;

    /// <summary>
    /// File name of the last voice played, for lip sync.
    /// </summary>
    public static string voicename = string.Empty;

    const int CHANNEL_MAX = 4;
    const float BGM_FADE_IN_TIME = 1f;

    private AudioSource bgm;
    private AudioSource[] se;
    private AudioSource[] lse;
    private AudioSource[] voice;
    private AudioSource sysSE;
    private AudioSource sysVoice;

    public static AudioManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject obj = new GameObject();
                obj.name = "AudioManager";
                mInstance = obj.AddComponent<AudioManager>();
                DontDestroyOnLoad(obj);
            }
            Assert.NonNull(mInstance);
            return mInstance;
        }
    }

    void Awake()
    {
        Mixer = Resources.Load<AudioMixer>("Audio/AudioMixer");
        bgm = gameObject.AddComponent<AudioSource>();
        se = AddSources();
        lse = AddSources();
        voice = AddSources();
        sysSE = gameObject.AddComponent<AudioSource>();
        sysVoice = gameObject.AddComponent<AudioSource>();
    }

    AudioSource[] AddSources()
    {
        AudioSource[] sources = new AudioSource[CHANNEL_MAX];
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i] = gameObject.AddComponent<AudioSource>();
        }
        return sources;
    }

    void Play(AudioSource source, string path, bool loop)
    {
        source.Stop();
        source.clip = Resources.Load<AudioClip>(path);
        source.loop = loop;
        source.volume = 1f;
        source.Play();
    }

    /// <summary>
    /// Lowers the volume to 0 over fadeTime, then stops; a clip started meanwhile is left alone.
    /// </summary>
    IEnumerator FadeStop(AudioSource source, int fadeTime)
    {
        AudioClip clip = source.clip;
        float seconds = fadeTime / 1000f;
        for (float t = 0f; t < seconds && source.clip == clip; t += Time.deltaTime)
        {
            source.volume = 1f - t / seconds;
            yield return null;
        }
        if (source.clip == clip)
        {
            source.Stop();
            source.volume = 1f;
        }
    }

    public void PlaySEStart(string filename, int channel)
    {
        Play(se[channel], "se/" + filename, false);
    }

    public void PlayLSEStart(string filename, int channel)
    {
        Play(lse[channel], "se/" + filename, true);
    }

    public void PlaySysSEStart(string filename)
    {
        StartCoroutine(PlaySysSE(filename));
    }

    public IEnumerator PlaySysSE(string filename)
    {
        Play(sysSE, "sysse/" + filename, false);
        yield break;
    }

    /// <summary>
    /// talkobj names the speaking character's object, whose mouth follows the voice.
    /// </summary>
    public void PlayVoiceStart(string filename, string talkobj, int channel)
    {
        voicename = filename;
        ADVManager.talkobjname = talkobj;
        Play(voice[channel], "voice/" + filename, false);
    }

    /// <summary>
    /// Ends when the system voice has finished.
    /// </summary>
    public IEnumerator PlaySysVoice(string filename)
    {
        Play(sysVoice, "sysvoice/" + sysvoiceCharaNo + "/" + filename, false);
        while (sysVoice.isPlaying)
        {
            yield return null;
        }
    }

    public void PlayBGMStart(string filename, bool fadeIn, bool fromStart, bool loop)
    {
        StartCoroutine(PlayBGM(filename, fadeIn, fromStart, loop));
    }

    /// <summary>
    /// With fromStart false the BGM already playing that file goes on; fadeIn raises the volume
    /// over BGM_FADE_IN_TIME seconds, and the coroutine ends when it is full.
    /// </summary>
    public IEnumerator PlayBGM(string filename, bool fadeIn, bool fromStart, bool loop = false)
    {
        AudioClip clip = Resources.Load<AudioClip>("bgm/" + filename);
        if (!fromStart && bgm.clip == clip && bgm.isPlaying)
        {
            bgm.loop = loop;
            yield break;
        }
        Play(bgm, "bgm/" + filename, loop);
        if (fadeIn)
        {
            for (float t = 0f; t < BGM_FADE_IN_TIME && bgm.clip == clip; t += Time.deltaTime)
            {
                bgm.volume = t / BGM_FADE_IN_TIME;
                yield return null;
            }
            bgm.volume = 1f;
        }
    }

    public IEnumerator PauseBGM(bool pause)
    {
        if (pause)
        {
            bgm.Pause();
        }
        else
        {
            bgm.UnPause();
        }
        yield break;
    }

    public IEnumerator StopBGM(int fadeTime = 0)
    {
        return FadeStop(bgm, fadeTime);
    }

    public IEnumerator StopSE(int channel, int fadeTime)
    {
        return FadeStop(se[channel], fadeTime);
    }

    public IEnumerator StopLSE(int channel, int fadeTime)
    {
        return FadeStop(lse[channel], fadeTime);
    }

    /// <summary>
    /// Stops every SE and loop SE channel at once.
    /// </summary>
    public IEnumerator StopSEAll()
    {
        for (int i = 0; i < CHANNEL_MAX; i++)
        {
            se[i].Stop();
            lse[i].Stop();
        }
        yield break;
    }

    public void StopVoice(int channel)
    {
        voice[channel].Stop();
    }

    public void StopVoice()
    {
        for (int i = 0; i < CHANNEL_MAX; i++)
        {
            voice[i].Stop();
        }
    }

    public void SetBGMLooping(bool loop)
    {
        bgm.loop = loop;
    }

    public void PauseAllAudio()
    {
        foreach (AudioSource source in GetComponents<AudioSource>())
        {
            source.Pause();
        }
    }

    public void UnPauseAllAudio()
    {
        foreach (AudioSource source in GetComponents<AudioSource>())
        {
            source.UnPause();
        }
    }

    public bool GetBGMisPlaying()
    {
        return bgm.isPlaying;
    }

    /// <summary>
    /// Play position in seconds; kept while paused, 0 when stopped.
    /// </summary>
    public float GetBGMTime()
    {
        return bgm.time;
    }

    public bool GetVoiceisPlay(int channel)
    {
        return voice[channel].isPlaying;
    }

    public float GetVoiceTime(int channel)
    {
        return voice[channel].time;
    }

    public bool GetSysVoiceisPlaying()
    {
        return sysVoice.isPlaying;
    }
}
