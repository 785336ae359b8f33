using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using B2Engine;

namespace Oblarel.Triangle.Common.UI
{
    public class InputBox : PopupBox
    {
        #region Accessiblies

        public InputField inputField;

        #endregion

        #region Monobehaviours

        protected override void Awake()
        {
            base.Awake();

            // Find objects
            //--------------------------------------------------------
            inputField = transform.Find<InputField>("Viewport/Window/Content/Body/InputField");

            // Add listener
            inputField.onEndEdit.AddListener((string _value) => affirmative.interactable = !string.IsNullOrEmpty(_value));
            //--------------------------------------------------------

            // Initialize confirm and decline
            affirmative.interactable    = false;
            negative.interactable       = true;
        }

        #endregion
    }
}
