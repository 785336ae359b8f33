/*
 * Instantiates the EditorPanel layout and looks up its buttons by child path.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace Oblarel.Triangle.Gameplay.UI
{
    public class EditorPanel : MonoBehaviour
    {
        static public EditorPanel Create()
        {
            UnityEngine.Object _src = Resources.Load("Layouts/Gameplay/EditorPanel");

            GameObject _object = UnityEngine.Object.Instantiate(_src) as GameObject;
            _object.name = "EditorPanel";

            return _object.AddComponent<EditorPanel>();
        }
        
        /// ---------------------------------------------------------------

        // - Helper -

        public Button Find(string name)
        {
            // transform.Find returns null for an unknown path, and GetComponent on it then throws
            // a NullReferenceException.
            return transform.Find(name).GetComponent<Button>();
        }
    }
}
