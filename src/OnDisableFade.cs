/*
 * Each time the object is enabled, waits five seconds and then hides the UIView on the same
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Engine.UI;
using UnityEngine;

public class OnDisableFade : MonoBehaviour {

	private void OnEnable() {
		StartCoroutine(Disable());
	}

	private IEnumerator Disable() {
		yield return new WaitForSeconds(5);
		GetComponent<UIView>().Hide(false);
	}
}
