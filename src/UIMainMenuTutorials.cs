/*
 * Rebuilds the main menu tutorial list from TutorialWindow's tutorials, one template item per
 * entry, each holding its image, localized title and id.
 */
using MelleLio.Engine.Localization;
using UnityEngine;

public class UIMainMenuTutorials : MonoBehaviour {

	public GameObject tutorialTemplate;
	public Transform tutorialContents;

	public void OnPanelInitialize() {
		OnPanelRefresh();
	}

	public void OnPanelRefresh() {
		TutorialWindow instance = TutorialWindow.Instance;

		// Old items are removed first so a refresh doesn't duplicate entries.
		tutorialContents.DestroyAllChildren();
		
		foreach(TutorialWindow.Tutorial tutorial in instance.tutorialList) {
			TutorialMenuItem newTutorialItem = Instantiate(tutorialTemplate, tutorialContents).GetComponent<TutorialMenuItem>();
			newTutorialItem.sprite.sprite = tutorial.image;
			newTutorialItem.text.text = LocalizationManager.GetString(tutorial.title);
			newTutorialItem.tutorialId = tutorial.id;
		}

		RectTransform contentRect = tutorialContents.GetComponent<RectTransform>();
		// Content height is 230 units per entry, e.g. 5 tutorials give 1150.
		contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, 230 * instance.tutorialList.Count);
	}
}
