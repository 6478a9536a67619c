/*
 * Picks the system voice character with horizontal input and shows the sprite for the current
 * AudioManager.sysvoiceCharaNo, resized to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ConfigSystemVoice : MonoBehaviour {

	AudioManager audiomanager;

	public MyButtonSliderEvent mybutontslider;

	[SerializeField]
	Image targetImage;

	[SerializeField]
	Sprite[] sprites;

	void Awake () {

		audiomanager = AudioManager.Instance;
		// sprites is indexed directly by sysvoiceCharaNo, so it needs sysvoiceCharaMax + 1
		// entries.
		targetImage.sprite = sprites[AudioManager.sysvoiceCharaNo];
		targetImage.SetNativeSize();

	}

	void OnEnable () {
		targetImage.sprite = sprites[AudioManager.sysvoiceCharaNo];
		targetImage.SetNativeSize();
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

		}

	}

	void FixedUpdate() {

		// イニシャライズ
		if ( Config.initConfig == true ) {
			Init();
		}

	}

	void Init() {
		targetImage.sprite = sprites[AudioManager.sysvoiceCharaNo];
		targetImage.SetNativeSize();
	}

	void Active () {

		Vector2 move = mybutontslider.GetMove();

		if ( move.x != 0 ) {

			// Any horizontal input counts as a change, because the index always moves.
			Config.changeParam = true;

			bool changeFlag = true;

			if ( changeFlag == true ) {
				StartCoroutine(audiomanager.PlaySysSE("sysse_select"));
			}

			if ( move.x < 0 ) {
				// The index wraps over 0 through sysvoiceCharaMax inclusive: left from 0 goes to
				// the maximum, and right from the maximum goes to 0.
				AudioManager.sysvoiceCharaNo--;
				if ( AudioManager.sysvoiceCharaNo < 0 ) {
					AudioManager.sysvoiceCharaNo = AudioManager.sysvoiceCharaMax;
				}
			} else if ( move.x > 0 ) {
				AudioManager.sysvoiceCharaNo++;
				if ( AudioManager.sysvoiceCharaNo > AudioManager.sysvoiceCharaMax ) {
					AudioManager.sysvoiceCharaNo = 0;
				}
			}

			targetImage.sprite = sprites[AudioManager.sysvoiceCharaNo];
			targetImage.SetNativeSize();
		}

	}
}
