/*
 * Makes a toggle act as a collapsible section. Switching it on shows the Panel child and turns the
 * Symbol image upright; switching it off hides the panel and turns the symbol 180 degrees. Awake
 * caches the tab components under "Name@Type" keys, and Subject, Completion and Symbol read them,
 * so those properties work only after Awake.
 */
namespace Oblarel.Triangle.General.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using Oblarel.Triangle.Common.UI;
    using System.Collections.Generic;

    public class Accordion : Toggle
    {
        [SerializeField]
        RectTransform _panel;

        public string Subject { set {
                // Null or empty input leaves the current subject text unchanged.
                if(string.IsNullOrEmpty(value)) { return; }
                (_components["Subject@Text"] as Text).text = value;
        } }
        /// <summary>
        /// Takes a fraction, not a percent. 0.456 shows as 45.6 percent, with one decimal, in the
        /// current culture's percent format.
        /// </summary>
        public float Completion
        {
            set
            {
                (_components["Completion.Percentage@Text"] as Text).text = value.ToString("P1");
            }
        }
        public Image Symbol { get { return _components["Symbol@Image"] as Image; } }
        public RectTransform Panel { get { return _panel; } }

        Dictionary<string, Component> _components;

        void Awake()
        {
            _components = new Dictionary<string, Component>();
            _components.Add("Root@CanvasGroup", gameObject.GetComponent<CanvasGroup>());
            _components.Add("Root@RectTransform", gameObject.GetComponent<RectTransform>());
            _components.Add("Subject@Text", transform.Find("Tab/Subject").GetComponent<Text>());
            _components.Add("Completion.Percentage@Text", transform.Find("Tab/Completion/Percentage").GetComponent<Text>());
            _components.Add("Symbol@Image", transform.Find("Tab/Symbol").GetComponent<Image>());
            _panel = transform.Find("Panel").GetComponent<RectTransform>();
            onValueChanged.AddListener(value => {
                // This local constant hides the inherited isOn, so the cases compare the new value
                // with true and false.
                const bool isOn = true;
                switch(value)
                {
                    case !isOn:
                        Collapse();
                        break;
                    case isOn:
                        Expand();
                        break;
                }
            });
            transform.Find("Tab/Completion/Label").GetComponent<Text>().text = Localization.Get("Trials.Completion");
        }

        [ContextMenu("Expand")]
        public void Expand()
        {
            // The guard stops endless re-entry. Setting isOn raises onValueChanged, and its
            // listener calls Expand again; that nested call finds isOn already true and only
            // updates the visuals.
            if(!isOn)
            {
                isOn = true;
            }
            Panel.gameObject.SetActive(true);
            Symbol.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        }

        [ContextMenu("Collapse")]
        public void Collapse()
        {
            // Same guard as in Expand, so the listener's nested Collapse call does not set isOn
            // again.
            if(isOn)
            {
                isOn = false;
            }
            Panel.gameObject.SetActive(false);
            Symbol.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
        }
    }
}
