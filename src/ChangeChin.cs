/*
 * Keeps a UI Image showing the chin sprite that fits both the current face type and the current
 * mouth shape. Awake finds ChangeFace two parents up and the MoveMouse on the sibling "mouse".
 * Each Update first reloads the four ago_ sprites when ChangeFace.face_range changes, then
 * switches among them when MoveMouse's range changes. Face types come from _chinList2 sprite
 * names, resolved through the shared FileManager.spriteDic cache with Resources/FaceParts as
 * fallback, or from _chinList sprites when _chinList2 is empty. The PreLoadChinType coroutines
 * only fill that cache asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChangeChin : MonoBehaviour {

	ChangeFace _changeface;
	MoveMouse _movemouse;

	public Sprite ago_00;
	public Sprite ago_01;
	public Sprite ago_02;
	public Sprite ago_03;
	public SpriteRenderer _ago_00;
	public SpriteRenderer _ago_01;
	public SpriteRenderer _ago_02;
	public SpriteRenderer _ago_03; 

	int prev_range;
	int prev_facerange;

	/// <summary>
	/// One face type's sprites, indexed by mouth range 0 to 3; SetChinType reads the first four.
	/// </summary>
	[System.Serializable]
	public class ChinList{
		public List<Sprite> List = new List<Sprite>();

		public ChinList(List<Sprite> list){
			List = list;
		}
	}

	/// <summary>
	/// Name-based form of ChinList, four sprite names per face type, used instead of _chinList
	/// whenever this list is non-empty.
	/// </summary>
	[System.Serializable]
	public class ChinList2{
		public List<string> List = new List<string>();

		public ChinList2(List<string> list){
			List = list;
		}
	}

	public List<ChinList> _chinList = new List<ChinList>();
	public List<ChinList2> _chinList2 = new List<ChinList2>();

	Image image;

	void Awake(){
		prev_range = -1;
		prev_facerange = -1;

		_changeface = transform.parent.gameObject.transform.parent.gameObject.GetComponent<ChangeFace>();
		_movemouse = transform.parent.gameObject.transform.Find("mouse").GetComponent<MoveMouse>();
	}
	// Use this for initialization
	void Start () {
		image = GetComponent<Image> ();
		// Start shows ago_00 directly, so prev_range 0 keeps ChangeMouse from reapplying it while
		// the mouth range stays 0.
		prev_range = 0;
		image.sprite = ago_00;
		image.SetNativeSize ();
	}
	
	// Update is called once per frame
	void Update () {
		// The type check runs first, so a face change and a mouth change in the same frame end on
		// the new type's sprite for the current mouth.
		CheckChinType ();
		ChangeMouse ();
	}

	void ChangeMouse(){
		int mouseRange = _movemouse.GetMouseRange ();
		if(mouseRange != prev_range){
			// Ranges outside 0..3 leave prev_range and the sprite unchanged but still call
			// SetNativeSize.
			switch(mouseRange){
			case 0:
				prev_range = mouseRange;
				image.sprite = ago_00;
				break;
			case 1:
				prev_range = mouseRange;
				image.sprite = ago_01;
				break;
			case 2:
				prev_range = mouseRange;
				image.sprite = ago_02;
				break;
			case 3:
				prev_range = mouseRange;
				image.sprite = ago_03;
				break;
			}

			image.SetNativeSize ();
		}
	}

	public Sprite RetAgo(int no){
		switch(no){
		case 0:
			return ago_00;
		case 1:
			return ago_01;
		case 2:
			return ago_02;
		case 3:
			return ago_03;
		default:
			return null;
		}
	}

	public void CheckChinType(){
		if(_changeface.face_range >= 0){
			if(_changeface.face_range != prev_facerange){
				// Both indexes must fit ChangeFace.face. prev_facerange is recorded even when this
				// fails, so the same face_range is not retried.
				if (_changeface.face.Length > prev_facerange && _changeface.face.Length > _changeface.face_range) {
					SetChinType (_changeface.face_range);
				}
				prev_facerange = _changeface.face_range;
			}
		}
	}

	public void SetChinType( int no ){
		// Each name is looked up in the cache first. On a miss it is loaded synchronously from
		// Resources/FaceParts and stored, so later calls and preloads reuse it. The chosen entry
		// must hold at least four names or sprites.
		if(_chinList2.Count > 0){
			Sprite spr;
			FileManager.spriteDic.TryGetValue(_chinList2[no].List[0], out spr);
			if (spr != null) {
				ago_00 = spr;
			} else {
				ago_00 = Resources.Load<Sprite> ("FaceParts/" + _chinList2[no].List[0]);
				FileManager.spriteDic [_chinList2[no].List[0]] = ago_00;
			}

			FileManager.spriteDic.TryGetValue(_chinList2[no].List[1], out spr);
			if (spr != null) {
				ago_01 = spr;
			} else {
				ago_01 = Resources.Load<Sprite> ("FaceParts/" + _chinList2[no].List[1]);
				FileManager.spriteDic [_chinList2[no].List[1]] = ago_01;
			}

			FileManager.spriteDic.TryGetValue(_chinList2[no].List[2], out spr);
			if (spr != null) {
				ago_02 = spr;
			} else {
				ago_02 = Resources.Load<Sprite> ("FaceParts/" + _chinList2[no].List[2]);
				FileManager.spriteDic [_chinList2[no].List[2]] = ago_02;
			}

			FileManager.spriteDic.TryGetValue(_chinList2[no].List[3], out spr);
			if (spr != null) {
				ago_03 = spr;
			} else {
				ago_03 = Resources.Load<Sprite> ("FaceParts/" + _chinList2[no].List[3]);
				FileManager.spriteDic [_chinList2[no].List[3]] = ago_03;
			}
		}else{
			ago_00 = _chinList[no].List[0];
			ago_01 = _chinList[no].List[1];
			ago_02 = _chinList[no].List[2];
			ago_03 = _chinList[no].List[3];
		}

		// Applies the current mouth sprite here because ChangeMouse reacts only to mouth-range
		// changes, not to swapped sprites.
		int mouseRange = _movemouse.GetMouseRange ();
		switch(mouseRange){
		case 0:
			image.sprite = ago_00;
			break;
		case 1:
			image.sprite = ago_01;
			break;
		case 2:
			image.sprite = ago_02;
			break;
		case 3:
			image.sprite = ago_03;
			break;
		}
		image.SetNativeSize ();
	}

	/// <summary>
	/// Shared by both PreLoadChinType overloads; each load reassigns it before polling.
	/// </summary>
	ResourceRequest resReq;
	/// <summary>
	/// Loads one face type's four sprites into FileManager.spriteDic without touching the Image.
	/// Each missing name is requested with LoadAsync and polled once per frame until done. A name
	/// with no matching asset is cached as null.
	/// </summary>
	public IEnumerator PreLoadChinType(int no){
		if(_chinList2.Count > 0){
			Sprite spr;
			FileManager.spriteDic.TryGetValue(_chinList2[no].List[0], out spr);
			if (spr != null) {
			} else {
				resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _chinList2[no].List[0]);
				while (!resReq.isDone) {
					yield return 0;
				}
				spr = resReq.asset as Sprite;
				FileManager.spriteDic [_chinList2[no].List[0]] = spr;
			}

			FileManager.spriteDic.TryGetValue(_chinList2[no].List[1], out spr);
			if (spr != null) {
			} else {
				resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _chinList2[no].List[1]);
				while (!resReq.isDone) {
					yield return 0;
				}
				spr = resReq.asset as Sprite;
				FileManager.spriteDic [_chinList2[no].List[1]] = spr;
			}

			FileManager.spriteDic.TryGetValue(_chinList2[no].List[2], out spr);
			if (spr != null) {
			} else {
				resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _chinList2[no].List[2]);
				while (!resReq.isDone) {
					yield return 0;
				}
				spr = resReq.asset as Sprite;
				FileManager.spriteDic [_chinList2[no].List[2]] = spr;
			}

			FileManager.spriteDic.TryGetValue(_chinList2[no].List[3], out spr);
			if (spr != null) {
				// The last name is already cached, so nothing is left to load.
				yield break;
			} else {
				resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _chinList2[no].List[3]);
				while (!resReq.isDone) {
					yield return 0;
				}
				spr = resReq.asset as Sprite;
				FileManager.spriteDic [_chinList2[no].List[3]] = spr;
			}
		}
	}

	/// <summary>
	/// Preloads every face type except empty entries and the one currently shown, one sprite at a
	/// time in list order.
	/// </summary>
	IEnumerator PreLoadChinType(){
		if(_chinList2.Count > 0){
			for (int i = 0; i < _chinList2.Count; i++) {
				if (_chinList2[i].List.Count == 0 || _changeface.face_range == i) {
					continue;
				}

				Sprite spr;
				FileManager.spriteDic.TryGetValue(_chinList2[i].List[0], out spr);
				if (spr != null) {
				} else {
					resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _chinList2[i].List[0]);
					while (!resReq.isDone) {
						yield return 0;
					}
					spr = resReq.asset as Sprite;
					FileManager.spriteDic [_chinList2[i].List[0]] = spr;
				}

				FileManager.spriteDic.TryGetValue(_chinList2[i].List[1], out spr);
				if (spr != null) {
				} else {
					resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _chinList2[i].List[1]);
					while (!resReq.isDone) {
						yield return 0;
					}
					spr = resReq.asset as Sprite;
					FileManager.spriteDic [_chinList2[i].List[1]] = spr;
				}

				FileManager.spriteDic.TryGetValue(_chinList2[i].List[2], out spr);
				if (spr != null) {
				} else {
					resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _chinList2[i].List[2]);
					while (!resReq.isDone) {
						yield return 0;
					}
					spr = resReq.asset as Sprite;
					FileManager.spriteDic [_chinList2[i].List[2]] = spr;
				}

				FileManager.spriteDic.TryGetValue(_chinList2[i].List[3], out spr);
				if (spr != null) {
				} else {
					resReq = Resources.LoadAsync<Sprite> ("FaceParts/" + _chinList2[i].List[3]);
					while (!resReq.isDone) {
						yield return 0;
					}
					spr = resReq.asset as Sprite;
					FileManager.spriteDic [_chinList2[i].List[3]] = spr;
				}
			}
		}
	}
}
