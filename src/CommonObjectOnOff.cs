/*
 * Flips the active state of any GameObject passed to ObjectOnOff.
 */
using UnityEngine;

public class CommonObjectOnOff : MonoBehaviour {

	public CommonObjectOnOff() {
	}

	public void ObjectOnOff(GameObject obj) {
		obj.SetActive (!obj.activeSelf);
	}
}
