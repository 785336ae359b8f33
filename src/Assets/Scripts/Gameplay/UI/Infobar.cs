/*
 * Provides a bar with a background image and a hitbox button over it. Awake caches the
 * CanvasGroup, the background and the hitbox in a dictionary under "Child@Type" keys, which the
 * properties read, so they work only after Awake. A hitbox click raises OnClicked, and
 * Interactable toggles the root CanvasGroup. Start moves the hitbox last and applies the
 * background style from Customization.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using B2Engine;

namespace Oblarel.Triangle.Gameplay.UI
{
    public class Infobar : View
    {
        /// <summary>
        /// Keys have the form "Child@Type"; a key missing here makes the matching property throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, Component> _components;

        /// ---------------------------------------------------------------

        public event EventHandler OnClicked;

        /// ---------------------------------------------------------------

        // - Controlled -

        public Image Background
        {
            get
            {
                return _components["Background@Image"] as Image;
            }
        }

        public Button Hitbox
        {
            get
            {
                return _components["Hitbox@Button"] as Button;
            }
        }

        /// ---------------------------------------------------------------

        // - Switchers -

        public bool Interactable
        {
            get
            {
                return (_components["Root@CanvasGroup"] as CanvasGroup).interactable;
            }
            set
            {
                (_components["Root@CanvasGroup"] as CanvasGroup).interactable = value;
            }
        }

        /// ---------------------------------------------------------------

        // - Unity Structure -

        protected virtual void Awake()
        {
            // List of the bound asset's needs.
            _components = new Dictionary<string, Component>();

            // Maintains all components here.
            // 
            _components.Add("Root@CanvasGroup"  , GetComponent<CanvasGroup>());
            // Awake throws if the "Background" or "Hitbox" child is missing, because Find then
            // returns null.
            _components.Add("Background@Image"  , transform.Find("Background").GetComponent<Image>());
            _components.Add("Hitbox@Button"     , transform.Find("Hitbox").GetComponent<Button>());

            Hitbox.onClick.AddListener(new UnityEngine.Events.UnityAction(delegate {
                // With no subscribers nothing is raised; the sender is this infobar with empty
                // args.
                if (OnClicked != null) OnClicked(this, EventArgs.Empty);
            }));
        }

        protected virtual void Start()
        {
            Sort();
            Reform();
        }

        /// ---------------------------------------------------------------

        // - Initializer -

        protected void Sort()
        {
            // As the last sibling, the hitbox draws above the others and is hit first by UI
            // raycasts.
            Hitbox.transform.SetAsLastSibling();
        }

        /// ---------------------------------------------------------------

        // - Reformator -

        virtual public void Reform()
        {
            ImageData _imageData = null;

            _imageData = Customization.GetGraphical("Infobar.Background") as ImageData;
            this.Background.sprite = _imageData.sprite;
            this.Background.color = _imageData.color;
        }
    }
}
