/*
 * Shows one setting as a horizontal bar whose width is the setting's share of its maximum, and
 * lets horizontal input step that setting up or down. The first true flag, in the order voice,
 * bgm, se, messageSpeed, messageTransparent, autoSpeed, skipSpeed, picks the setting. Volumes are
 * read from and written to the audio mixer in decibels; the other settings go straight to
 * ADVManager statics. The control pauses while Config.upDateStop is set, reloads on
 * Config.initConfig, and raises Config.changeParam when its value moves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ConfigBar : MonoBehaviour {

	AudioManager audiomanager;

	/// <summary>
	/// Full width in pixels, captured once in Awake from the layout size before the bar is first
	/// resized.
	/// </summary>
	int Width;

	RectTransform rt;

	public MyButtonSliderEvent mybutontslider;

	[Range(0.0F, 1.0F)]
	public float value;

	public bool voice;
	public bool bgm;
	public bool se;
	public bool messageSpeed;
	public bool messageTransparent;
	public bool autoSpeed;
	public bool skipSpeed;

	/// <summary>
	/// Upper end of value. It is 1 for every setting except BGM and SE, which use their configured
	/// maximum gain.
	/// </summary>
	float max = 1.0f;

	[Tooltip("Input manager horizontal axis to use for UI navigation.")]
	public string m_HorizontalAxis = "Horizontal";

	[Tooltip("Input manager vertical axis to use for UI navigation.")]
	public string m_VerticalAxis = "Vertical";

	int time,wait;

	void Awake () {

		audiomanager = AudioManager.Instance;

		rt = GetComponent<RectTransform> ();
		Width = (int)rt.sizeDelta.x;

		time = 0;
		wait = 5;

		if ( voice == true ) {
			max = 1.0f;
			AudioManager.Mixer.GetFloat("VOICEVolume",out value);
			// Mixer levels are in decibels, and 10^(dB/20) turns them back into linear gain; for
			// example, -6.02 dB becomes about 0.5.
			value = Mathf.Pow( 10.0f, value / 20.0f );
		} else if ( bgm == true ) {
			max = AudioManager.bgmMaxVol;
			AudioManager.Mixer.GetFloat("BGMVolume",out value);
			value = Mathf.Pow( 10.0f, value / 20.0f );
		} else if ( se == true ) {
			max = AudioManager.seMaxVol;
			AudioManager.Mixer.GetFloat("SEVolume",out value);
			value = Mathf.Pow( 10.0f, value / 20.0f );
		} else if ( messageSpeed == true ) {
			max = 1.0f;
			value = ADVManager.messageSpeed;
		} else if ( messageTransparent == true ) {
			max = 1.0f;
			value = ADVManager.messageTransparent;
		} else if ( autoSpeed == true ) {
			max = 1.0f;
			value = ADVManager.autoSpeed;
		} else if ( skipSpeed == true ) {
			max = 1.0f;
			value = ADVManager.skipSpeed;
		}

		// The width is truncated and then has one added, so a zero value still leaves a one-pixel
		// bar. With Width 300 and a value of 0.4 against a max of 1, this gives 121.
		rt.sizeDelta = new Vector2(((int)(Width * ( value / max ))) + 1,rt.sizeDelta.y);

	}

	/// <summary>
	/// Repeats the read done in Awake so the bar shows values changed elsewhere while it was
	/// hidden. Width is not measured again.
	/// </summary>
	void OnEnable () {

		time = 0;
		wait = 5;

		if ( voice == true ) {
			max = 1.0f;
			AudioManager.Mixer.GetFloat("VOICEVolume",out value);
			value = Mathf.Pow( 10.0f, value / 20.0f );
		} else if ( bgm == true ) {
			max = AudioManager.bgmMaxVol;
			AudioManager.Mixer.GetFloat("BGMVolume",out value);
			value = Mathf.Pow( 10.0f, value / 20.0f );
		} else if ( se == true ) {
			max = AudioManager.seMaxVol;
			AudioManager.Mixer.GetFloat("SEVolume",out value);
			value = Mathf.Pow( 10.0f, value / 20.0f );
		} else if ( messageSpeed == true ) {
			max = 1.0f;
			value = ADVManager.messageSpeed;
		} else if ( messageTransparent == true ) {
			max = 1.0f;
			value = ADVManager.messageTransparent;
		} else if ( autoSpeed == true ) {
			max = 1.0f;
			value = ADVManager.autoSpeed;
		} else if ( skipSpeed == true ) {
			max = 1.0f;
			value = ADVManager.skipSpeed;
		}

		rt.sizeDelta = new Vector2(((int)(Width * ( value / max ))) + 1,rt.sizeDelta.y);

	}

	// Use this for initialization
	void Start () {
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

			rt.sizeDelta = new Vector2(((int)(Width * ( value / max ))) + 1,rt.sizeDelta.y);

		}

	}

	void FixedUpdate() {

		// イニシャライズ
		if ( Config.initConfig == true ) {
			Init();
		}

	}

	//---------------------------------------------------------------
	// 制御
	//---------------------------------------------------------------
	void Init () {

		// Reload after a reset. Only value is refreshed; max stays as set on enable, and the width
		// follows on the next unpaused Update.
		if ( voice == true ) {
			AudioManager.Mixer.GetFloat("VOICEVolume",out value);
			value = Mathf.Pow( 10.0f, value / 20.0f );
		} else if ( bgm == true ) {
			AudioManager.Mixer.GetFloat("BGMVolume",out value);
			value = Mathf.Pow( 10.0f, value / 20.0f );
		} else if ( se == true ) {
			AudioManager.Mixer.GetFloat("SEVolume",out value);
			value = Mathf.Pow( 10.0f, value / 20.0f );
		}


		if ( messageSpeed == true ) {
			value = ADVManager.messageSpeed;
		} else if ( messageTransparent == true ) {
			value = ADVManager.messageTransparent;
		} else if ( autoSpeed == true ) {
			value = ADVManager.autoSpeed;
		} else if ( skipSpeed == true ) {
			value = ADVManager.skipSpeed;
		}

	}

	/// <summary>
	/// Converts value back to decibels. Clamping vol to at least 0.0001 first keeps Log10 finite
	/// and gives exactly -80 dB at the bottom.
	/// </summary>
	void SoundConfigUpDate() {

		if ( voice == true ) {
			float vol = Mathf.Clamp(value, 0.0001f, 1.0f);
			float db = 20.0f * Mathf.Log10(vol);
			AudioManager.Mixer.SetFloat("VOICEVolume", Mathf.Clamp(db, -80.0f, 0.0f));
		} else if ( bgm == true ) {
			float vol = Mathf.Clamp(value, 0.0001f, AudioManager.bgmMaxVol);
			float db = 20.0f * Mathf.Log10(vol);
			AudioManager.Mixer.SetFloat("BGMVolume", Mathf.Clamp(db, -80.0f, 0.0f));
		} else if ( se == true ) {
			float vol = Mathf.Clamp(value, 0.0001f, AudioManager.seMaxVol);
			float db = 20.0f * Mathf.Log10(vol);
			AudioManager.Mixer.SetFloat("SEVolume", Mathf.Clamp(db, -80.0f, 0.0f));
		}
	}

	void ADVConfigUpDate() {

		if ( messageSpeed == true ) {
			ADVManager.messageSpeed = value;
		} else if ( messageTransparent == true ) {
			ADVManager.messageTransparent = value;
		} else if ( autoSpeed == true ) {
			ADVManager.autoSpeed = value;
		} else if ( skipSpeed == true ) {
			ADVManager.skipSpeed = value;
		}
	}

	void Active () {

		Vector2 move = mybutontslider.GetMove();

		if ( move.x != 0 ) {

			bool changeFlag = false;

			// changeFlag only controls the select sound. It is true when value is strictly inside
			// its range, or sits at an end while moving back inward, so pushing past an end is
			// silent. A value whose text contains an exponent, such as a tiny float left by
			// repeated steps, matches none of these cases.
			if ( value > 0 && value < max && value.ToString().IndexOf("E") == -1 ) {
				changeFlag = true;
			} else if ( value <= 0 && move.x > 0 && value.ToString().IndexOf("E") == -1 ) {
				changeFlag = true;
			} else if ( value >= max && move.x < 0 && value.ToString().IndexOf("E") == -1 ) {
				changeFlag = true;
			}

			float old = value;

			// Each step is a fifth of the range per unit of move.x: with max 0.5 and move.x of 1,
			// value rises by 0.1.
			value += move.x * 0.2f*max;

			if ( value >= max ) {
				value = max;
			} else if ( value <= 0 || value.ToString().IndexOf("E") != -1 ) {
				value = 0;
			}

			// Only an actual change flags pending edits; pushing against an end leaves changeParam
			// as it is.
			if ( old != value ) {
				Config.changeParam = true;
			}

			if ( changeFlag == true ) {
				StartCoroutine(audiomanager.PlaySysSE("sysse_select"));
			}

			time = 0;

			// SoundConfig更新
			if ( bgm == true || voice == true || se == true ) {
				SoundConfigUpDate();
			} else if ( messageSpeed == true || messageTransparent == true || autoSpeed == true || skipSpeed == true ) {
				ADVConfigUpDate();
			}

		}

		time++;

	}

}
