/*
 * Small UI behaviours. Affliction rows and loadout rows stack themselves below a previous row
 * every frame. A building item button disables itself when clicked. A world-space prompt canvas
 * stays visible only while Show keeps being called. A building part panel turns its canvas on
 * within 5 units of the main camera and faces it. Loadout rows pass their clicks to a
 * LoadOutItemSelector along with their itemIdx.
 */
using System.Collections.Generic;
using System.Linq;
using MelleLio.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelleLio.Game.UI
{

    public class AfflictionItem : MonoBehaviour
    {
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI descriptionText;
        public Image titleImage;
        public Button cureButton;

        [Space]
        public List<TextMeshProUGUI> requiredText = new List<TextMeshProUGUI>(3);
        public List<Image> requiredImages = new List<Image>(3);

        /// <summary>
        /// -1 means no affliction is assigned; Cure throws in that case.
        /// </summary>
        public int afflictionID = -1;

        public RectTransform previous;
        public float padding;

        private void Update()
        {
            if(previous != null)
            {
                // The row sits directly below the previous one. For example, with the previous row
                // at y -40, 60 tall and padding 10, this row goes to -110. Because this runs every
                // frame, a height change moves every row below it. A row with no previous row sits
                // at 0.
                GetComponent<RectTransform>().anchoredPosition = new Vector2(0, previous.anchoredPosition.y - previous.sizeDelta.y - padding);
            }
            else
            {
                GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }
        }

        public void Cure()
        {
            // Cure only checks the id; nothing more happens after that check.
            if(afflictionID == -1)
            {
                throw new System.IndexOutOfRangeException("Undefined affliction on UI element");
            }
        }
    }
    public class BuildingItemButton : MonoBehaviour
    {
        public int itemID = 0;

        public TextMeshProUGUI nameText;
        public TextMeshProUGUI countText;

        public void OnClick()
        {
            // Needs a Button on the same GameObject, and disables it after one click.
            GetComponent<Button>().interactable = false;
        }
    }
    public class SelectorItemButton : MonoBehaviour
    {
        public string itemID = "";
        /// <summary>
        /// This index, not itemID, is what every click handler passes to the selector.
        /// </summary>
        public int itemIdx = 0;

        public Button dropButton;
        public Button dropAllButton;
        public Button equipButton;
        public Image icon;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI countText;
        public TextMeshProUGUI descText;

        public RectTransform previous;
        public float padding;
        public LoadOutItemSelector selector;

        private void Update()
        {
            if (previous != null)
            {
                // Uses the same stacking rule as AfflictionItem: previous y minus previous height
                // minus padding.
                GetComponent<RectTransform>().anchoredPosition = new Vector2(0, previous.anchoredPosition.y - previous.sizeDelta.y - padding);
            }
            else
            {
                GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }
        }
        public void OnClick()
        {
            selector.Select(itemIdx);
        }
        public void OnDrop()
        {
            selector.OnDropClicked(itemIdx);
        }
        public void OnDropAll()
        {
            selector.OnDropAllClicked(itemIdx);
        }
        public void OnEquip()
        {
            selector.OnEquipClicked(itemIdx);
        }
    }

    public class InteractableCanvas : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI actionText;

        public TextMeshProUGUI TitleText
        {
            get
            {
                return titleText;
            }
        }
        public TextMeshProUGUI ActionText
        {
            get
            {
                return actionText;
            }
        }

        /// <summary>
        /// A one-frame latch. Show sets it and Update clears it after using it, so the canvas hides
        /// on the first Update after callers stop calling Show.
        /// </summary>
        private bool show;
        public void Update()
        {
            if (show)
            {
                GetComponent<Canvas>().enabled = show;
                // Looks up the SurvivorCore every frame and turns the canvas toward its camera.
                transform.LookAt(FindObjectOfType<MelleLio.Game.Survivor.SurvivorCore>().CameraInstance.transform);
            }
            else
            {
                GetComponent<Canvas>().enabled = false;
            }

            show = false;
        }

        public void Show(string description, string action)
        {
            // Each text is assigned only when it differs, so calling Show every frame does not
            // keep rewriting unchanged text.
            if (TitleText.text != description)
            {
                TitleText.text = description;
            }
            if (ActionText.text != action)
            {
                ActionText.text = action;

            }
            show = true;
        }
    }
    public class BuildingPartPanel : MonoBehaviour
    {
        public List<Image> Images = new List<Image>();
        public List<TextMeshProUGUI> Texts = new List<TextMeshProUGUI>();
        public TextMeshProUGUI Title;

        public void Start()
        {

        }
        public void Update()
        {
            // The canvas is on only while the object tagged MainCamera is within 5 units, with
            // exactly 5 counting as near. For example, 4.9 turns it on and 5.1 turns it off. The
            // panel faces the camera every frame whatever the distance.
            if (GetComponentInParent<Canvas>().enabled && Vector3.Distance(this.transform.position, GameObject.FindGameObjectWithTag("MainCamera").transform.position) > 5.0f)
                GetComponentInParent<Canvas>().enabled = false;
            if (!GetComponentInParent<Canvas>().enabled && Vector3.Distance(this.transform.position, GameObject.FindGameObjectWithTag("MainCamera").transform.position) <= 5.0f)
                GetComponentInParent<Canvas>().enabled = true;
            this.transform.LookAt(GameObject.FindGameObjectWithTag("MainCamera").transform.position);
        }
    }
}
