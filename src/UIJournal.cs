/*
 * Drives a tabbed journal of book sections. PanelInitialize shows the starting or last-shown
 * section and wires the left and right buttons. ShowSection activates one section's book, resets
 * its paper, and fires its onShow event. The navigation methods flip pages through the book's
 * AutoFlip and toggle the arrow buttons by the page reached. SetupPings fires each section's
 * onJournalEnter and sums the counts of the ping instances into one notification badge.
 */
using System.Collections.Generic;
using BookCurlPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIJournal : MonoBehaviour {
    public static bool journalDebug = false;

    public NotificationPing ping;

    // to be set from UI
    public List<NotificationPing> pingInstances;

    /// <summary>
    /// Sections are matched by sectionId; if ids repeat, each match is shown in turn and the last
    /// one becomes CurrentSection.
    /// </summary>
    public List<JournalSection> sections;
    public string startingSection;

    [Space]
    public Button navigationLeft;
    public Button navigationRight;

    private JournalSection CurrentSection { get; set; }

    #region Panel

    /// <summary>
    /// An id matching no section hides every book, leaves every tab interactable and keeps the
    /// previous CurrentSection.
    /// </summary>
    public void ShowSection(string sectionId) {
        // show a desired section (and disable the others) while setting up everyting
        for (int sectionIndex = 0; sectionIndex < sections.Count; sectionIndex++) {
            sections[sectionIndex].sectionGraphic.gameObject
                .SetActive(sections[sectionIndex].sectionId == sectionId);

            sections[sectionIndex].tabButton.interactable =
                sections[sectionIndex].sectionId != sectionId;

            if (sections[sectionIndex].sectionId == sectionId) {
                CurrentSection = sections[sectionIndex];

                // restart from the middle of the book page (first paper so it has self-update enabled)
                CurrentSection.sectionGraphic.currentPaper = 2;
                // Start is called by hand because Unity runs it only once per component, and the
                // paper reset must take effect each time a section is shown.
                CurrentSection.sectionGraphic.Start();

                CurrentSection.onShow.Invoke();
                // If currentPaper is still 2 here, a StartFlippingPaper of 2 gives 1 < 2, so no
                // flip happens; the refresh only runs when a flip is made.
                OnNavigationLeft();
            }
        }
    }

    public void PanelInitialize() {
        // called whenever the panel is opened, or when a section is set to active

        // show the first section on start
        ShowSection(CurrentSection == null ? startingSection : CurrentSection.sectionId);

        // set events for navigation buttons
        navigationLeft.onClick.RemoveAllListeners();
        navigationRight.onClick.RemoveAllListeners();

        navigationLeft.onClick.AddListener(OnNavigationLeft);
        navigationRight.onClick.AddListener(OnNavigationRight);
    }

    #endregion

    #region Navigation

    public void OnNavigationLeft() {
        // Refuses flips below paper max(1, StartFlippingPaper): from paper 3 with
        // StartFlippingPaper 1 the target 2 is allowed, while from paper 1 the target 0 is
        // refused.
        if (CurrentSection.sectionGraphic.currentPaper - 1 < Mathf.Max(1, CurrentSection.sectionGraphic.StartFlippingPaper)) {
            return;
        }

        CurrentSection.sectionGraphic.GetComponent<AutoFlip>().FlipLeftPage();
        RefreshButtons(true);
    }

    public void OnNavigationRight() {
        // From paper 5 with EndFlippingPaper 5, the target 6 exceeds the end, so nothing flips.
        if (CurrentSection.sectionGraphic.currentPaper + 1 > CurrentSection.sectionGraphic.EndFlippingPaper) {
            return;
        }

        CurrentSection.sectionGraphic.GetComponent<AutoFlip>().FlipRightPage();
        RefreshButtons(false);
    }

    // while flipping forward/backwards buttons can't be clicked
    private void RefreshButtons(bool backwards) {
        // For a backwards flip the paper is taken one lower than currentPaper; a forward flip uses
        // currentPaper as is.
        var currentPaper = backwards ? CurrentSection.sectionGraphic.currentPaper - 1
            : CurrentSection.sectionGraphic.currentPaper;

        // Buttons are deactivated rather than made non-interactable: backwards from paper 2 gives
        // 1, and since 1 - 1 > 0 fails, the left arrow hides.
        navigationLeft.gameObject.SetActive(currentPaper - 1 > 0);
        navigationRight.gameObject.SetActive(currentPaper + 1 <= CurrentSection.sectionGraphic.EndFlippingPaper);
    }

    #endregion

    #region Notifications

    public void SetupPings() {
        // Section events run before the counts are summed, so any count they set is included in
        // the total.
        sections.ForEach(x => x.onJournalEnter.Invoke());

        int numPings = 0;
        foreach (NotificationPing i in pingInstances) numPings += i.num;

        // A total of zero hides the badge, but its number is still set to 0.
        ping.gameObject.SetActive(numPings > 0);
        ping.SetNumber(numPings);
    }

    #endregion

    #region Classes

    [System.Serializable]
    public class JournalSection {
        public string sectionId;
        public BookPro sectionGraphic;
        public Button tabButton;

        [Space]
        public UnityEvent onShow;
        public UnityEvent onJournalEnter;
    }

    #endregion
}
