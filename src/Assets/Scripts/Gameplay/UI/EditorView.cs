/*
 * Builds a BaseView on the shared gameplay View layout and adds an EditorPanel child in Awake,
 * exposed through ControlPanel. Start and Reform only defer to BaseView.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace Oblarel.Triangle.Gameplay.UI
{
    public class EditorView : BaseView
    {
        static new public EditorView Create()
        {
            // Uses the same prefab as the regular view; only the added component and the object
            // name differ.
            UnityEngine.Object _src = Resources.Load("Layouts/Gameplay/View");

            GameObject _object = UnityEngine.Object.Instantiate(_src) as GameObject;
            _object.name = "EditorView";

            return _object.AddComponent<EditorView>();
        }

        /// ---------------------------------------------------------------

        // - Controlled -

        public EditorPanel _controlPanel;

        /// ---------------------------------------------------------------

        // - Accessers -

        public EditorPanel ControlPanel
        {
            get
            {
                return _controlPanel;
            }
        }

        /// ---------------------------------------------------------------

        // - Unity Structure -

        override protected void Awake()
        {
            base.Awake();

            // Creates all essential UIs.
            // 
            _controlPanel = EditorPanel.Create();
            // Creating the panel in Awake means ControlPanel is already set when Create returns
            // for an active prefab, because AddComponent runs Awake immediately.
            _controlPanel.transform.SetParent(transform, false);
        }

        override protected void Start()
        {
            base.Start();
        }

        /// ---------------------------------------------------------------

        // - Reformator -

        override public void Reform()
        {
            base.Reform();
        }
    }
}
