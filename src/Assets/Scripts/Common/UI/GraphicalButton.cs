using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using B2Engine;

namespace Oblarel.Triangle.Common.UI
{
    public class GraphicalButton : Button
    {
        #region Accessiblies

        public RectTransform    rectTransform;
        public Image            background;
        public Image            graphic;

        public MonoBehaviour parent;

        #endregion

        #region Monobehaviours

        protected virtual void Awake ()
        {
            rectTransform = gameObject.GetComponent<RectTransform>();

            // Background
            var _background = transform.Find<Image>("Background");
            if (_background != null)
            {
                background = _background;

                if (base.targetGraphic == null)
                {
                    base.targetGraphic = background;
                }
            }

            // Graphic
            graphic = transform.Find<Image>("Image");
        }

        #endregion

        #region Initializers

        public static GraphicalButton AttachTo(Transform _transform, UnityAction _action)
        {
            var button = _transform.gameObject.AddComponent<GraphicalButton>();
            button.Initialize();
            button.onClick.AddListener(() => _action.Invoke());
            return button;
        }

        public virtual void Initialize ()
        {
            // This object should contains "Background" transfrom. It should be created in Awake.
            // If not, create it.
            if (background == null)
            {
                CreateBackground();

                if (base.targetGraphic == null)
                {
                    base.targetGraphic = background;
                }
            }

            // This object should contains "Graphic" transfrom. It should be created in Awake.
            // If not, create it.
            if (graphic == null)
            {
                CreateGraphic();
            }

            StartCoroutine(Inbetweening());
        }

        protected virtual void CreateBackground ()
        {
            GameObject container = new GameObject();
            container.transform.SetParent(transform, false);

            // Canvas rect transform
            var rect = container.AddComponent<RectTransform>();
            rect.name = string.Format("Background ({0})", rect.GetHashCode());

            // Background image
            var image = rect.gameObject.AddComponent<Image>();
            image.sprite    = null;
            image.color     = Color.white;
            background = image;
        }

        protected virtual void CreateGraphic ()
        {
            GameObject container = new GameObject();
            container.transform.SetParent(transform, false);

            // Canvas rect transform
            var rect = container.AddComponent<RectTransform>();
            rect.name = string.Format("Graphic ({0})", rect.GetHashCode());

            // Default size
            rect.SetWidth(100f);
            rect.SetHeight(100f);

            // Background image
            var image = rect.gameObject.AddComponent<Image>();
            image.sprite    = null;
            image.color     = Color.white;
            graphic = image;
        }

        #endregion

        #region Tweeners

        IEnumerator Inbetweening ()
        {
            yield return new WaitForSeconds(1f);
        }

        #endregion
    }
}
