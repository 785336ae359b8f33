using UnityEngine;
using UnityEngine.UI;

using B2Engine;

namespace Oblarel.Triangle.Common.UI
{
    public class FormField : MonoBehaviour
    {
        #region Accessiblies

        public LayoutElement    layoutElement;

        public Text             label;
        public Text             placeholder;
        public Text             value;
        public InputField       inputField;

        public bool isFilled
        {
            get
            {
                return !string.IsNullOrEmpty(inputField.text);
            }
        }

        #endregion

        #region Monobehaviours

        void Awake()
        {
            label           = transform.Find<Text>("Label");
            placeholder     = transform.Find<Text>("InputField/Placeholder");
            value           = transform.Find<Text>("InputField/Text");
            inputField      = transform.Find<InputField>("InputField");
        }

        #endregion
    }
}
