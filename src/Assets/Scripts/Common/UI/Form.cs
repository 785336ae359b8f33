/*
 * Builds a popup form from a set of FormField rows and keeps the affirmative button disabled until
 * every row reports itself filled. Rows come from two sources. Awake collects the rows already
 * under the Fields container, and AddField instantiates new ones later. Both paths subscribe the
 * row's end-edit event to OnEdit and append the row to fields, so the indexes used by the getters
 * follow that insertion order.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using B2Engine;

namespace Oblarel.Triangle.Common.UI
{
    public class Form : PopupBox
    {
        #region Accessibilies

        public List<FormField> fields;

        #endregion

        #region Monobehaviours

        /// <summary>
        /// The Fields container must be registered in _components before FindFields runs, because
        /// both FindFields and AddField look it up by that key. The affirmative button starts
        /// disabled and only an end-edit event can enable it again.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Find objects
            //--------------------------------------------------------
            _components.Add("Fields@RectTransform", transform.Find<RectTransform>("Viewport/Window/Content/Body/Fields"));
            //--------------------------------------------------------

            FindFields();

            // Initialize confirm and decline
            affirmative.interactable    = false;
            negative.interactable       = true;
        }

        #endregion

        #region Initializers

        /// <summary>
        /// Scans the container's direct children in hierarchy order, so fields[0] is the topmost
        /// existing row.
        /// </summary>
        protected virtual void FindFields ()
        {
            fields = new List<FormField>();

            // Initialized layout
            var layout = (_components["Fields@RectTransform"] as Transform);
            int count = layout.childCount;

            for (int i = 0; i < count; i++)
            {
                var field = layout.GetChild(i);

                var component = field.gameObject.GetComponent<FormField>();
                // Children without a FormField are skipped and take no index.
                if (component == null) continue;

                // Initialized component
                component.inputField.onEndEdit.AddListener((string _v) => OnEdit(_v));
                // Fill dictionary
                fields.Add(component);
            }
        }

        #endregion

        #region Setters
            
        public FormField AddField ()
        {
            return AddField(string.Empty, string.Empty, string.Empty);
        }

        public FormField AddField (string label, string placeholder)
        {
            return AddField(label, placeholder, string.Empty);
        }

        /// <summary>
        /// Requires Awake to have run. It parents the new row with worldPositionStays false, so the
        /// row takes the layout's local space. It does not re-check the affirmative button; that
        /// happens on the next end-edit.
        /// </summary>
        public FormField AddField (string label, string placeholder, string value)
        {
            var layout = (_components["Fields@RectTransform"] as Transform);

            var field = Instantiate(Resources.Load("Layouts/Common/formField")) as GameObject;
            // The index in the name is the count before adding, so with two rows already present
            // the new one is named Field[2] and GetField(2) returns it.
            field.name = string.Format("Field[{0}] ({1})", this.fields.Count, field.GetHashCode());
            field.transform.SetParent(layout, false);

            // Set text
            var component = field.GetComponent<FormField>();
            component.label.text        = label;
            component.placeholder.text  = placeholder;
            component.inputField.text   = value;
            // Initialized component
            component.inputField.onEndEdit.AddListener((string _v) => OnEdit(_v));
            // Fill list
            fields.Add(component);

            return component;
        }

        #endregion

        #region Getters

        public FormField GetField (int _index)
        {
            // Only the upper bound is checked: with three fields, index 3 logs an error and
            // returns null.
            if (_index > fields.Count - 1)
            {
                Debug.LogError("Argument is out of range.");
                return null;
            }

            return fields[_index];
        }

        public string GetValue (int _index)
        {
            if (_index > fields.Count - 1)
            {
                Debug.LogError("Argument is out of range.");
                return null;
            }
            return fields[_index].inputField.text;
        }

        #endregion

        #region Events

        private void OnEdit (string value)
        {
            // Every field is checked on each end-edit, whichever one changed, and the edited value
            // itself is ignored. A single unfilled field keeps the affirmative button disabled.
            affirmative.interactable = fields.TrueForAll((FormField _f) => _f.isFilled);
        }

        #endregion
    }
}
