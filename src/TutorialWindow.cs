/*
 * Shows tutorial popups by id, records which ones the player has seen, and keeps that list in the
 * save. Requests come through RequestTutorial or AddTutorial and must pass guards for frozen time,
 * repeats and unknown ids. SetupNextQueueTutorial then fills the window, freezes time and pauses
 * the game core. Closing, by button or by one of the UI actions checked in Update, shows the next
 * queued entry if there is one.
 */
using System;
using System.Collections.Generic;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialWindow : MonoBehaviour, ISaveable {
	private static TutorialWindow instance;
	public List<Tutorial> tutorialList;

	[Space]
	public TextMeshProUGUI labelTitle;
	public TextMeshProUGUI labelContents;
	public Image imageScreenshot;
	public Canvas pauseCanvas;

	private float CachedTimeScale { get; set; } = 1;
	
	[Serializable]
	public class Tutorial {
		public string id;
		public string title;
		public Sprite image;
		public string message;

		[Space]
		public Quest startsQuest;
	}
	
	/// <summary>
	/// Falls back to a scene search when no instance has been enabled yet; OnEnable replaces it
	/// with the enabled one.
	/// </summary>
	public static TutorialWindow Instance {
		get {
			if(instance == null) {
				instance = FindObjectOfType<TutorialWindow>();
			}
			return instance;
		}
	}

	public static void RequestTutorial(string tutorialId, bool force = false) {
		Instance.AddTutorial(tutorialId, force);
	}
	
	private Doozy.Engine.UI.UIView ViewComponent { get; set; }
	private List<string> VisitedTutorials { get; set; }
	private List<string> Queue { get; set; }

	/// <summary>
	/// Both lists are created here, so AddTutorial and the save hooks need this to have run first.
	/// </summary>
	private void OnEnable() {
		instance = this;
		ViewComponent = GetComponent<Doozy.Engine.UI.UIView>();
		VisitedTutorials = new List<string>();
		Queue = new List<string>();
	}

	private void Update() {
		if(ViewComponent.Visibility == Doozy.Engine.UI.UIView.VisibilityState.Visible) {
			if(Control.ListenActionStart("ui_skip") || Control.ListenActionStart("ui_escape") || Control.ListenActionStart("ui_map") || Control.ListenActionStart("ui_inventory") || Control.ListenActionStart("ui_journal") || Control.ListenActionStart("ui_menu")) {
				OnCloseClick();
			}
		}
	}

	[Button]
	public void AddTutorial(string tutorialId, bool force = false) {
		// While time is frozen, only forced requests are accepted.
		if(Time.timeScale == 0 && !force) {
			return;
		}

		if(VisitedTutorials.Contains(tutorialId) && !force) {
			return;
		}
		
		// Unknown ids are dropped before they can be marked visited.
		if(tutorialList.Find(x => x.id == tutorialId) == null) {
			return;
		}

		if(!force) {
			// don't add this when there's a "force" parameter set. the player can replay this.
			VisitedTutorials.Add(tutorialId);	
		}
		
		Queue.Add(tutorialId);

		// Setup takes the entry out again at once, so the window is filled whenever an add leaves
		// exactly one entry.
		if(Queue.Count == 1) {
			SetupNextQueueTutorial();
		}
	}

	public void OnCloseClick() {
		// With the pause canvas enabled, time stays frozen after the tutorial closes, so the pause
		// menu remains paused.
		if(!pauseCanvas.enabled) {
			Time.timeScale = 1;
		}
		
		// Hides instantly when another tutorial is waiting, so the next one replaces it without a
		// close animation.
		ViewComponent.Hide(Queue.Count > 0);
		SurvivorCore.Instance.UnPause();

		if(Queue.Count > 0) {
			SetupNextQueueTutorial();
		}
	}

	private void SetupNextQueueTutorial() {
		string tutorialId = Queue[0];
		Queue.RemoveAt(0);

		Tutorial tutorial = tutorialList.Find(x => x.id == tutorialId);
		if(tutorial == null) {
			return;
		}

		if(tutorial.startsQuest) {
			QuestManager.Instance.QuestStart(tutorial.startsQuest, false);
		}
		
		labelTitle.text = LocalizationManager.GetString(tutorial.title);
		labelContents.text = LocalizationManager.GetString(tutorial.message);
		imageScreenshot.sprite = tutorial.image;

		CachedTimeScale = Time.timeScale;
		Time.timeScale = 0;
		SurvivorCore.Instance.Pause(true);
		// Rebuilds the layout now so the panel fits the new text before it is shown.
		LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponentInChildren<LayoutGroup>().GetComponent<RectTransform>());
		
		ViewComponent.Show(false);
		// A high sorting order draws this canvas above other canvases.
		ViewComponent.Canvas.sortingOrder = 22222;
	}
	
	private void SetupTutorials(bool skipTutorials) {
		if(skipTutorials) {
			tutorialList.ForEach(x => VisitedTutorials.Add(x.id));
		} else {
			VisitedTutorials.Clear();
		}
	}

	void ISaveable.OnGameLoaded() {
		var tutorialSave = SaveManager.Instance.ReadContainer("tutorials");
		if(tutorialSave == null) {
			// Without saved data, a PlayerPrefs value of 0 marks every tutorial visited so none
			// pop up; 0 is also what an absent key returns. Any other value clears the list.
			SetupTutorials(PlayerPrefs.GetInt("tutorial_enabled") == 0);
			return;
		}
		
		VisitedTutorials = tutorialSave.GetEntry<List<string>>("visitedTutorials");
		if(VisitedTutorials == null) {
			VisitedTutorials = new List<string>();
		}
	}

	void ISaveable.OnGameSaving() {
		var saveContainer = new SaveContainer("tutorials");
		saveContainer.SetEntry("visitedTutorials", VisitedTutorials);
		
		SaveManager.Instance.UpdateSave(saveContainer);
	}
}
