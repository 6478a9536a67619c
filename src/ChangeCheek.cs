/*
 * Swaps a UI Image between two cheek sprites. An instance flagged _base picks cheek_00 or cheek_01
 * from cheek_range in Update. An instance flagged _copy finds the "cheek" object three parents up
 * and, in LateUpdate, copies that object's current Image sprite, so it shows what the base picked
 * that frame.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChangeCheek : MonoBehaviour {

	public bool _base;
	public bool _copy;
	public ChangeCheek _BaseChangeCheek;
	public Image baseimage;

	public Sprite cheek_00;
	public Sprite cheek_01;
	public SpriteRenderer _cheek_00;
	public SpriteRenderer _cheek_01; 
	[Range(0,  1)]
	public int cheek_range;
	int prev_range;

	Image image;

	void Awake(){
	}

	// Use this for initialization
	void Start () {
		if (_copy) {
			// Assumes at least three ancestors, and a child named "cheek" that holds both a
			// ChangeCheek and an Image.
			_BaseChangeCheek = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.Find("cheek").GetComponent<ChangeCheek> ();
			baseimage = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.Find("cheek").GetComponent<Image> ();
		}
		image = GetComponent<Image>();
		// -1 matches no valid range, so the first ChangeCheekFunc call with range 0 or 1 applies a
		// sprite.
		prev_range = -1;
		if (_copy) {
			image.sprite = baseimage.sprite;
			image.SetNativeSize ();
		}
	}

	void OnEnable(){
	}

	// Update is called once per frame
	void Update () {
		if(_base){
			ChangeCheekFunc();
		}
	}

	void LateUpdate(){
		if (_copy) {
			cheek_range = _BaseChangeCheek.GetCheekRange ();
			if (cheek_range != prev_range) {
				prev_range = cheek_range;
				image.sprite = baseimage.sprite;
				image.SetNativeSize ();
			}
			image.sprite = baseimage.sprite;
			image.SetNativeSize ();
		}
	}

	void ChangeCheekFunc(){
		if(cheek_range != prev_range){
			// A range other than 0 or 1 leaves prev_range unchanged, so this branch runs again
			// every frame and only calls SetNativeSize.
			switch(cheek_range){
			case 0:
				prev_range = cheek_range;
				image.sprite = cheek_00;
				break;
			case 1:
				prev_range = cheek_range;
				image.sprite = cheek_01;
				break;
			}
			image.SetNativeSize ();
		}
	}

	public int GetCheekRange (){
		return cheek_range;
	}

	public Sprite RetCheek(int no){
		switch(no){
		case 0:
			return cheek_00;
		case 1:
			return cheek_01;
		default:
			return null;
		}
	}
}
