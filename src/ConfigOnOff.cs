/*
 * Two-state toggle for one setting, chosen by the first true flag among isVoice, isSkipMode and
 * isFaceWindow. value holds 0 or 1 and is reloaded from the live setting on wake, on enable and on
 * Config.initConfig. Horizontal input flips value and writes the setting back at once. For voice,
 * VoiceGroup plus "Volume" names the mixer parameter, where 1 means 0 dB and 0 means -80 dB.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ConfigOnOff : MonoBehaviour {

	AudioManager audiomanager;

	public MyButtonSliderEvent mybutontslider;

	public bool isVoice;
	public string VoiceGroup;
	public bool isSkipMode;
	public bool isFaceWindow;

	public GameObject on;
	public GameObject off;

	[Range(0,1)]
	public int value;

	int time,wait;

	[Tooltip("Input manager horizontal axis to use for UI navigation.")]
	public string m_HorizontalAxis = "Horizontal";

	[Tooltip("Input manager vertical axis to use for UI navigation.")]
	public string m_VerticalAxis = "Vertical";


	void Awake () {

		audiomanager = AudioManager.Instance;

		if ( isVoice == true ) {
			float Volume;
			AudioManager.Mixer.GetFloat(VoiceGroup + "Volume",out Volume);
			// Linear gain is truncated to an int, so only a full 0 dB reads as 1. For example,
			// -1.94 dB gives about 0.8, which becomes 0.
			value = (int)Mathf.Pow( 10.0f, Volume / 20.0f );
		} else if ( isSkipMode == true ) {
			if ( ADVManager.forceskip == true ) {
				value = 1;
			} else {
				value = 0;
			}
		} else if ( isFaceWindow == true ) {
			if ( PlayerFaceConfig.faceON == true ) {
				value = 1;
			} else {
				value = 0;
			}
		}
	}


	void OnEnable () {
		if ( isVoice == true ) {
			float Volume;
			AudioManager.Mixer.GetFloat(VoiceGroup + "Volume",out Volume);
			value = (int)Mathf.Pow( 10.0f, Volume / 20.0f );
		} else if ( isSkipMode == true ) {
			if ( ADVManager.forceskip == true ) {
				value = 1;
			} else {
				value = 0;
			}
		} else if ( isFaceWindow == true ) {
			if ( PlayerFaceConfig.faceON == true ) {
				value = 1;
			} else {
				value = 0;
			}
		}
	}

	// Use this for initialization
	void Start () {
		time = 0;
		wait = 5;
	}

	// Update is called once per frame
	void Update () {

		// イニシャライズ
		if ( Config.initConfig == true ) {
			Init();
		}

		if ( Config.upDateStop == false ) {

			// 矢印制御
			Active ();

		}

	}

	void FixedUpdate() {

		// イニシャライズ
		if ( Config.initConfig == true ) {
			Init();
		}

	}

	void Init() {

		if ( isVoice == true ) {
			float Volume;
			AudioManager.Mixer.GetFloat(VoiceGroup + "Volume",out Volume);
			value = (int)Mathf.Pow( 10.0f, Volume / 20.0f );
		} else if ( isSkipMode == true ) {
			if ( ADVManager.forceskip == true ) {
				value = 1;
			} else {
				value = 0;
			}
		} else if ( isFaceWindow == true ) {
			if ( PlayerFaceConfig.faceON == true ) {
				value = 1;
			} else {
				value = 0;
			}
		}

	}

	void Active () {

		Vector2 move = mybutontslider.GetMove();

		if ( move.x != 0 ) {

			// Subtracting move.x makes right move toward 0 and left toward 1; from 1, a move.x of
			// 1 gives 0.
			value = value - (int)move.x;

			// A result outside the range is clamped with no flag, write or sound, so pressing past
			// either state does nothing audible.
			if ( value > 1 ) {
				value = 1;
			} else if ( value < 0 ) {
				value = 0;
			} else {
				Config.changeParam = true;

				if ( isVoice == true ) {
					VoiceUpDate();
				} else if ( isSkipMode == true ) {
					SkipModeUpDate();
				} else if ( isFaceWindow == true ) {
					FaceWindowUpDate();
				}
				StartCoroutine(audiomanager.PlaySysSE("sysse_ok"));
			}

			time = 0;

		}

		time++;

	}

	void VoiceUpDate() {
		// A value of 0 is clamped to 0.0001, which is -80 dB; a value of 1 gives 0 dB.
		float vol = Mathf.Clamp(value, 0.0001f, 1.0f);
		float db = 20.0f * Mathf.Log10(vol);
		AudioManager.Mixer.SetFloat(VoiceGroup + "Volume", Mathf.Clamp(db, -80.0f, 0.0f));
	}

	void SkipModeUpDate() {
		if ( value == 0 ) {
			ADVManager.forceskip = false;
		} else {
			ADVManager.forceskip = true;
		}
	}

	void FaceWindowUpDate() {
		if ( value == 0 ) {
			PlayerFaceConfig.faceON = false;
		} else {
			PlayerFaceConfig.faceON = true;
		}
	}


	public int GetValue() {
		return value;
	}

}
