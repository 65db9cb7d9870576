/*
 * A tutorial list entry; clicking it replays its tutorial by id, even if already seen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMenuItem : MonoBehaviour {
	public Image sprite;
	public TextMeshProUGUI text;
	public string tutorialId;

	public void OnClick() {
		TutorialWindow.RequestTutorial(tutorialId, true);
	}
}
