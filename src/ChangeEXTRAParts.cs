/*
 * Shows one extra face part on a UI Image, chosen by ChangeFace.face_range and re-evaluated only
 * when that index changes. Awake resolves a sprite atlas from an object name and finds ChangeFace
 * two parents up. Start and Update then call CheckEXTRAPartsType. Parts come from the parts sprite
 * array when it is non-empty. Otherwise they come from the parts2 name array, resolved through web
 * preview, local files, the atlas, the shared FileManager.spriteDic cache and Resources, in an
 * order set by WebPreViewScript.preViewMode.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChangeEXTRAParts : MonoBehaviour {

	private SpriteAtlas spriteatlas;

	ChangeFace _changeface;
	public GameObject parentObj;

	public string spriteAtlasFileName = string.Empty;
	public string CSVFileName = string.Empty;

	public Sprite[] parts;
	public string[] parts2;
	public Sprite NoneSprite;
	int prev_range;
	int prev_facerange;

	Image image;
	FileManager filemanager;

	void Awake(){
		filemanager = FileManager.Instance;
		InitFunc();
	}

	void InitFunc(){
		string nameStr;
		// Without parentObj, the name comes from the ancestor six levels up.
		if (parentObj == null) {
			nameStr = transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.transform.parent.gameObject.name;
		} else {
			nameStr = parentObj.name;
		}
		// The atlas key is the first three '_'-separated pieces plus "_Atlas", e.g. "a_b_c_d"
		// gives "a_b_c_Atlas". A name with fewer than three pieces throws
		// IndexOutOfRangeException, which the catch turns into no atlas.
		if (spriteAtlasFileName == string.Empty) {
			try{
				SpriteAtlasManager.spriteAtlasDic.TryGetValue (nameStr.Split ('_') [0] + "_" + nameStr.Split ('_') [1] + "_" + nameStr.Split ('_') [2] + "_Atlas",out spriteatlas);
			}catch{
				spriteatlas = null;
			}
		} else {
			SpriteAtlasManager.spriteAtlasDic.TryGetValue (spriteAtlasFileName,out spriteatlas);
		}
		// On a miss in SpriteAtlasManager.spriteAtlasDic, the same key is tried under
		// Resources/Atlas.
		if(spriteatlas == null){
			if (spriteAtlasFileName == string.Empty) {
				try{
					spriteatlas = Resources.Load<SpriteAtlas> ("Atlas/" + nameStr.Split ('_') [0] + "_" + nameStr.Split ('_') [1] + "_" + nameStr.Split ('_') [2] + "_Atlas");
				}catch{
					spriteatlas = null;
				}
			} else {
				spriteatlas = Resources.Load<SpriteAtlas> ("Atlas/" + spriteAtlasFileName);
			}
		}

		prev_range = -1;
		prev_facerange = -1;

		_changeface = transform.parent.gameObject.transform.parent.gameObject.GetComponent<ChangeFace>();
	}

	// Use this for initialization
	void Start () {
		image = GetComponent<Image> ();
		// image is assigned only in Start, so the first check runs here, as soon as it exists.
		CheckEXTRAPartsType ();
	}
	
	// Update is called once per frame
	void Update () {
		CheckEXTRAPartsType ();
	}

	public void CheckEXTRAPartsType(){

		// A non-empty parts array takes precedence; parts2 is used only when parts has length
		// zero.
		if (parts.Length != 0) {

			if (_changeface.face_range >= 0) {
				if (_changeface.face_range != prev_facerange) {
					if (_changeface.face.Length > prev_facerange && _changeface.face.Length > _changeface.face_range) {
						// A null slot means this face type has no part and is shown as NoneSprite.
						if (parts[_changeface.face_range] == null) {
							image.sprite = NoneSprite;
						} else {
							image.sprite = parts[_changeface.face_range];
						}
						image.SetNativeSize ();
					}
					prev_facerange = _changeface.face_range;
				}
			}
		} else {
			if (_changeface.face_range >= 0) {
				if (_changeface.face_range != prev_facerange) {
					if (_changeface.face.Length > prev_facerange && _changeface.face.Length > _changeface.face_range) {
						if (parts2[_changeface.face_range] == string.Empty) {
							image.sprite = NoneSprite;
						} else {
							Sprite partSprite = null;
							// AllServer uses only the preview server. ServerAndLocalAndBuildIn
							// tries the server, then the local chara file via FileManager.URI,
							// then built-in sources. LocalAndBuildIn skips the server. Any other
							// mode uses built-in sources only: the atlas, then the cache, then
							// Resources/FaceParts.
							if(WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.AllServer){
								partSprite = GetTexture2DorSprite.SpriteFromWebRequest (WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + parts2[_changeface.face_range]);
							}else if(WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn){
								partSprite = GetTexture2DorSprite.SpriteFromWebRequest (WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CharaImage + parts2[_changeface.face_range]);
								if(partSprite == null){
									partSprite = GetTexture2DorSprite.SpriteFromWebRequest (FileManager.URI + filemanager.CharaFilePath(parts2[_changeface.face_range]));
									if (partSprite == null) {
										if(spriteatlas != null){
											if(spriteatlas.GetSprite (parts2[_changeface.face_range]) != null){
												partSprite = spriteatlas.GetSprite (parts2[_changeface.face_range]);
											}else{
												FileManager.spriteDic.TryGetValue (parts2[_changeface.face_range],out partSprite);
												if(partSprite == null){
													partSprite = Resources.Load<Sprite> ("FaceParts/" + parts2[_changeface.face_range]);
												}
											}
										}else{
											FileManager.spriteDic.TryGetValue (parts2[_changeface.face_range],out partSprite);
											if(partSprite == null){
												partSprite = Resources.Load<Sprite> ("FaceParts/" + parts2[_changeface.face_range]);
											}
										}
									}
								}
							}else if(WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn){
								partSprite = GetTexture2DorSprite.SpriteFromWebRequest (FileManager.URI + filemanager.CharaFilePath(parts2[_changeface.face_range]));
								if (partSprite == null) {
									if(spriteatlas != null){
										if(spriteatlas.GetSprite (parts2[_changeface.face_range]) != null){
											partSprite = spriteatlas.GetSprite (parts2[_changeface.face_range]);
										}else{
											FileManager.spriteDic.TryGetValue (parts2[_changeface.face_range],out partSprite);
											if(partSprite == null){
												partSprite = Resources.Load<Sprite> ("FaceParts/" + parts2[_changeface.face_range]);
											}
										}
									}else{
										FileManager.spriteDic.TryGetValue (parts2[_changeface.face_range],out partSprite);
										if(partSprite == null){
											partSprite = Resources.Load<Sprite> ("FaceParts/" + parts2[_changeface.face_range]);
										}
									}
								}
							}else{
								if (spriteatlas != null) {
									if(spriteatlas.GetSprite (parts2[_changeface.face_range]) != null){
										partSprite = spriteatlas.GetSprite (parts2[_changeface.face_range]);
									}else{
										FileManager.spriteDic.TryGetValue (parts2[_changeface.face_range],out partSprite);
										if(partSprite == null){
											partSprite = Resources.Load<Sprite> ("FaceParts/" + parts2[_changeface.face_range]);
										}
									}
								} else {
									FileManager.spriteDic.TryGetValue (parts2[_changeface.face_range],out partSprite);
									if(partSprite == null){
										partSprite = Resources.Load<Sprite> ("FaceParts/" + parts2[_changeface.face_range]);
									}
								}
							}
							// If every source fails, the previous sprite stays. A found sprite is
							// cached under its name, whichever source supplied it.
							if (partSprite != null) {
								image.sprite = partSprite;
								FileManager.spriteDic [parts2[_changeface.face_range]] = partSprite;
							}
						}
						image.SetNativeSize ();
					}
					// Recorded even when the bounds check fails, so an out-of-range index is not
					// retried until face_range changes.
					prev_facerange = _changeface.face_range;
				}
			}
		}

	}
}
