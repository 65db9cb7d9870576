/*
 * Helpers for a resolution change: one turns off pixel-perfect on child canvases, the other makes
 * enabled child images and buttons refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResolutionChange : MonoBehaviour {
	public void PrepCanvas() {
		Canvas[] withCanvas = GetComponentsInChildren<Canvas>();
		
		foreach(Canvas canvas in withCanvas) {
			canvas.pixelPerfect = false;
		}
	} 

	public void RefreshFromChange() {
		Image[] images = GetComponentsInChildren<Image>();
		Button[] buttons = GetComponentsInChildren<Button>();

        // Toggling off and on runs each component's disable and enable handlers; disabled ones
        // stay untouched.
        foreach (var image in images) {
	        if (image.enabled) {
		        image.enabled = false;
		        image.enabled = true;
	        }
        }

        foreach (var button in buttons) {
	        if (button.enabled) {
		        button.enabled = false;
		        button.enabled = true;
	        }
        }
	}
}
