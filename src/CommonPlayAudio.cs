/*
 * Wraps AudioManager.Instance calls in one-argument or no-argument methods that play or stop SE,
 * system SE, voice, BGM and LSE. The manager is fetched in Start, so these methods need Start to
 * have run first. The Stop methods ignore their filename argument and pass fixed numbers to the
 * manager.
 */
using UnityEngine;

public class CommonPlayAudio : MonoBehaviour {
    private AudioManager audioManager;

    // Use this for initialization
    void Start () {
        audioManager = AudioManager.Instance;
    }

    //se読み込み
    public void PlaySE (string filename)
    {
        audioManager.PlaySEStart(filename, 0);
    }

    public void PlaySysSE(string filename)
    {
        audioManager.PlaySysSEStart(filename);
    }

    public void PlaySysSE_OK()
    {
        audioManager.PlaySysSEStart("sysse_ok");
    }
	
    public void PlaySysSE_Change()
    {
        audioManager.PlaySysSEStart("sysse_change");
    }    

    public void PlayVOICE(string filename)
    {
        audioManager.PlayVoiceStart(filename, string.Empty, 0);
    }

    public void PlayBGM(string filename)
    {
        audioManager.PlayBGMStart(filename, false, true, true);
    }    

    public void PlayLSE(string filename)
    {
        audioManager.PlayLSEStart(filename, 0);
    }

    public void StopSE(string filename)
    {
        StartCoroutine(audioManager.StopSE(0, 0));
    }

    public void StopLSE(string filename)
    {
        StartCoroutine(audioManager.StopLSE(0, 0));
    }

    public void StopVOICE(string filename)
    {
        audioManager.StopVoice(0);
    }

    public void StopBGM(string filename)
    {
        StartCoroutine(audioManager.StopBGM(1000));
    }  
}
