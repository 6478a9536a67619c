using UnityEngine;

/// <summary>
/// Turns this object every frame to face target.
/// </summary>
public class LookAt : MonoBehaviour {

    // lookのターゲットになるオブジェクト
    public Transform target;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        // ターゲットの位置を向く
        transform.LookAt(target);
	}
}
