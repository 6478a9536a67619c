/*
 * Keeps a UI Image showing the eyebrow sprite that fits the face type from ChangeFace and the eye
 * state from the assigned MoveEye. Awake loads a sprite atlas named after the ancestor six levels
 * up and finds ChangeFace two parents up. Each Update first reloads the three eyebrow_ sprites
 * when face_range changes, then switches among them when MoveEye's range changes. Name lists in
 * _eyebrowList2 are resolved from the atlas; direct sprite lists in _eyebrowList are used when
 * _eyebrowList2 is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChangeEyebrow : MonoBehaviour {

	private SpriteAtlas spriteatlas;

	ChangeFace _changeface;
	public MoveEye _moveeye;

	public Sprite eyebrow_00;
	public Sprite eyebrow_01;
	public Sprite eyebrow_02;
	public SpriteRenderer _eyebrow_00;
	public SpriteRenderer _eyebrow_01;
	public SpriteRenderer _eyebrow_02; 

	int prev_range;
	int prev_facerange;

	/// <summary>
	/// One face type's sprites, indexed by eye range 0 to 2.
	/// </summary>
	[System.Serializable]
	public class EyebrowList{
		public List<Sprite> List = new List<Sprite>();

		public EyebrowList(List<Sprite> list){
			List = list;
		}
	}

	/// <summary>
	/// Three atlas sprite names per face type; an empty list means the type shows the "alphaOnly"
	/// sprite.
	/// </summary>
	[System.Serializable]
	public class EyebrowList2{
		public List<string> List = new List<string>();

		public EyebrowList2(List<string> list){
			List = list;
		}
	}

	[SerializeField] 
	List<EyebrowList> _eyebrowList = new List<EyebrowList>();
	[SerializeField]
	List<EyebrowList2> _eyebrowList2 = new List<EyebrowList2>();

	Image image;

	void Awake(){

		string nameStr = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.name;
		// Loads only for names with exactly three '_'-separated pieces, e.g. "a_b_c" gives
		// Resources path "Atlas/a_b_c_Atlas"; otherwise spriteatlas stays unset.
		if (nameStr.Split ('_').Length == 3) {
			spriteatlas = Resources.Load<SpriteAtlas> ("Atlas/" + nameStr.Split ('_') [0] + "_" + nameStr.Split ('_') [1] + "_" + nameStr.Split ('_') [2] + "_Atlas"); 
		}

		prev_range = -1;
		prev_facerange = -1;

		_changeface = transform.parent.gameObject.transform.parent.gameObject.GetComponent<ChangeFace>();
	}
	// Use this for initialization
	void Start () {
		image = GetComponent<Image> ();
		// eyebrow_00 is shown directly, so prev_range 0 keeps ChangeEyebrowFunc from reapplying it
		// while the eye range stays 0.
		prev_range = 0;
		image.sprite = eyebrow_00;
		image.SetNativeSize ();
	}
	
	// Update is called once per frame
	void Update () {
		CheckEyebrowType ();
		ChangeEyebrowFunc ();
	}

	void ChangeEyebrowFunc(){
		int eyeRange = _moveeye.GetEyeRange ();
		if(eyeRange != prev_range){
			// Ranges outside 0..2 leave prev_range and the sprite unchanged but still call
			// SetNativeSize.
			switch(eyeRange){
			case 0:
				prev_range = eyeRange;
				image.sprite = eyebrow_00;
				break;
			case 1:
				prev_range = eyeRange;
				image.sprite = eyebrow_01;
				break;
			case 2:
				prev_range = eyeRange;
				image.sprite = eyebrow_02;
				break;
			}

			image.SetNativeSize ();
		}
	}

	public Sprite RetEyebrow(int no){
		switch(no){
		case 0:
			return eyebrow_00;
		case 1:
			return eyebrow_01;
		case 2:
			return eyebrow_02;
		default:
			return null;
		}
	}

	public void CheckEyebrowType(){
		if(_changeface.face_range >= 0){
			if(_changeface.face_range != prev_facerange){
				// prev_facerange is recorded even when this bounds check fails, so the same index
				// is not retried until face_range changes.
				if (_changeface.face.Length > prev_facerange && _changeface.face.Length > _changeface.face_range) {
					SetEyebrowType (_changeface.face_range);
				}
				prev_facerange = _changeface.face_range;
			}
		}
	}

	public void SetEyebrowType( int no ){
		if(_eyebrowList2.Count > 0){
			// Non-empty entries are read from the atlas by name and need at least three names. An
			// empty entry sets all three to the Resources sprite "alphaOnly".
			if (_eyebrowList2 [no].List.Count > 0) {
				eyebrow_00 = spriteatlas.GetSprite (_eyebrowList2 [no].List [0]);
				eyebrow_01 = spriteatlas.GetSprite (_eyebrowList2 [no].List [1]);
				eyebrow_02 = spriteatlas.GetSprite (_eyebrowList2 [no].List [2]);
			} else {
				Sprite alphaOnly = Resources.Load<Sprite> ("alphaOnly");
				eyebrow_00 = alphaOnly;
				eyebrow_01 = alphaOnly;
				eyebrow_02 = alphaOnly;
			}
		}else{
			eyebrow_00 = _eyebrowList[no].List[0];
			eyebrow_01 = _eyebrowList[no].List[1];
			eyebrow_02 = _eyebrowList[no].List[2];
		}

		// Reapplies the current eye sprite because ChangeEyebrowFunc reacts only to changes in the
		// eye range.
		int eyeRange = _moveeye.GetEyeRange ();
		switch(eyeRange){
		case 0:
			image.sprite = eyebrow_00;
			break;
		case 1:
			image.sprite = eyebrow_01;
			break;
		case 2:
			image.sprite = eyebrow_02;
			break;
		}
		image.SetNativeSize ();
	}

	ResourceRequest resReq;

	/// <summary>
	/// Fills FileManager.spriteDic with one face type's three sprites from Resources/FaceParts,
	/// polling each async load once per frame. Names without an asset are cached as null.
	/// </summary>
	public IEnumerator PreLoadEyebrowType(int no){
		if(_eyebrowList2.Count > 0){
			Sprite spr;
			FileManager.spriteDic.TryGetValue(_eyebrowList2[no].List[0], out spr);
			if (spr != null) {
			} else {
				resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _eyebrowList2[no].List[0]);
				while (!resReq.isDone) {
					yield return 0;
				}
				spr = resReq.asset as Sprite;
				FileManager.spriteDic [_eyebrowList2[no].List[0]] = spr;
			}

			FileManager.spriteDic.TryGetValue(_eyebrowList2[no].List[1], out spr);
			if (spr != null) {
			} else {
				resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _eyebrowList2[no].List[1]);
				while (!resReq.isDone) {
					yield return 0;
				}
				spr = resReq.asset as Sprite;
				FileManager.spriteDic [_eyebrowList2[no].List[1]] = spr;
			}

			FileManager.spriteDic.TryGetValue(_eyebrowList2[no].List[2], out spr);
			if (spr != null) {
				yield break;
			} else {
				resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _eyebrowList2[no].List[2]);
				while (!resReq.isDone) {
					yield return 0;
				}
				spr = resReq.asset as Sprite;
				FileManager.spriteDic [_eyebrowList2[no].List[2]] = spr;
			}
		}
	}

	/// <summary>
	/// Preloads all face types except empty entries and the one currently shown, loading one sprite
	/// at a time.
	/// </summary>
	IEnumerator PreLoadEyebrowType(){
		if(_eyebrowList2.Count > 0){
			for (int i = 0; i < _eyebrowList2.Count; i++) {
				if (_eyebrowList2[i].List.Count == 0 || _changeface.face_range == i) {
					continue;
				}

				Sprite spr;
				FileManager.spriteDic.TryGetValue(_eyebrowList2[i].List[0], out spr);
				if (spr != null) {
				} else {
					resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _eyebrowList2[i].List[0]);
					while (!resReq.isDone) {
						yield return 0;
					}
					spr = resReq.asset as Sprite;
					FileManager.spriteDic [_eyebrowList2[i].List[0]] = spr;
				}

				FileManager.spriteDic.TryGetValue(_eyebrowList2[i].List[1], out spr);
				if (spr != null) {
				} else {
					resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _eyebrowList2[i].List[1]);
					while (!resReq.isDone) {
						yield return 0;
					}
					spr = resReq.asset as Sprite;
					FileManager.spriteDic [_eyebrowList2[i].List[1]] = spr;
				}

				FileManager.spriteDic.TryGetValue(_eyebrowList2[i].List[2], out spr);
				if (spr != null) {
				} else {
					resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _eyebrowList2[i].List[2]);
					while (!resReq.isDone) {
						yield return 0;
					}
					spr = resReq.asset as Sprite;
					FileManager.spriteDic [_eyebrowList2[i].List[2]] = spr;
				}
			}
		}
	}

}
