/*
 * Binds a standard UI Slider to one setting. On enable it places the slider at the setting divided
 * by its maximum, and its public handlers write a slider value back to the mixer or ADVManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigSlider : MonoBehaviour
{
	public bool messageTransparent;
	public bool messageSpeed;
	public bool voice;
	public bool bgm;
	public bool se;

	Slider slider;

	void Awake () {

		slider = GetComponent<Slider> ();

	}

	// Use this for initialization
	void Start () {
	}

	void OnEnable () {

		float max = 1.0f;
		// With no flag set, the slider starts at value 1 over max 1, which is full.
		float value = 1.0f;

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
		} else if ( messageTransparent == true ) {
			max = 1.0f;
			value = ADVManager.messageTransparent;
		} else if ( messageSpeed == true ) {
			max = 1.0f;
			value = ADVManager.messageSpeed;
		}
		slider.value = value / max;
	}

	public void Slider_MessageTransparent(Slider slider) {
		// Writes the raw slider value. The max for this setting is 1, so this matches the scale
		// OnEnable uses.
		ADVManager.messageTransparent = slider.value;
	}

	public void Slider_MessageSpeed(Slider slider) {
		ADVManager.messageSpeed = slider.value;
	}

	public void Slider_VOICE(Slider slider) {
		float vol = Mathf.Clamp(slider.value, 0.0001f, 1.0f);
		float db = 20.0f * Mathf.Log10(vol);
		AudioManager.Mixer.SetFloat("VOICEVolume", Mathf.Clamp(db, -80.0f, 0.0f));
	}

	public void Slider_BGM(Slider slider) {
		// The slider's 0 to 1 range is scaled by bgmMaxVol before conversion: with a max of 0.5, a
		// slider at 0.5 gives a gain of 0.25, about -12.04 dB.
		float vol = Mathf.Clamp(slider.value*AudioManager.bgmMaxVol, 0.0001f, AudioManager.bgmMaxVol);
		float db = 20.0f * Mathf.Log10(vol);
		AudioManager.Mixer.SetFloat("BGMVolume", Mathf.Clamp(db, -80.0f, 0.0f));

	}

	public void Slider_SE(Slider slider) {
		float vol = Mathf.Clamp(slider.value*AudioManager.seMaxVol, 0.0001f, AudioManager.seMaxVol);
		float db = 20.0f * Mathf.Log10(vol);
		AudioManager.Mixer.SetFloat("SEVolume", Mathf.Clamp(db, -80.0f, 0.0f));
	}

}
