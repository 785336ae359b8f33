/*
 * Keeps a table from string keys to integer order values, reached only through static methods that
 * go through a lazily created singleton component. Missing or duplicate keys log a Unity warning
 * instead of throwing. Keys flagged through DontDestroyOnClear survive Clear, which removes every
 * other entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Oblarel.Triangle
{
    public class RenderQueue : MonoBehaviour
    {

        private static RenderQueue _instance;

        private Dictionary<string, int> _orders = new Dictionary<string, int>();
        private List<string> _dontDestroyOnClear = new List<string>();

        /// <summary>
        /// The first read creates a GameObject holding this component. Unity's overloaded null
        /// check also treats a destroyed instance as null, so a later read builds a fresh, empty
        /// one.
        /// </summary>
        public static RenderQueue Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("RenderQueue (Singleton)");
                    _instance = go.AddComponent<RenderQueue>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Logs a warning and returns -1 when the key is absent, rather than throwing
        /// KeyNotFoundException.
        /// </summary>
        public static int Get(string _key)
        {
            if (!Contains(_key))
            {
                string s = string.Format("{0} is not existed in {1}!", _key, Instance.name);
                Debug.LogWarning(s);
                return -1;
            }
            return Instance._orders[_key];
        }

        public static bool Contains(string _key)
        {
            return Instance._orders.ContainsKey(_key);
        }

        public static void Insert(string _key, int _order)
        {
            Insert(_key, _order, false);
        }

        /// <summary>
        /// A duplicate key keeps the existing order and does not apply the flag. For example,
        /// Insert("hud", 5, true) followed by Insert("hud", 9) leaves 5.
        /// </summary>
        public static void Insert(string key, int order, bool dontDestroyOnClear)
        {
            if (Contains(key))
            {
                string s = string.Format("{0} is already existed in {1}!", key, Instance.name);
                Debug.LogWarning(s);
                return;
            }

            Instance._orders.Add(key, order);

            if (dontDestroyOnClear)
            {
                DontDestroyOnClear(key);
            }
        }

        public static void Remove(string key)
        {
            if (!Contains(key))
            {
                string s = string.Format("{0} is not existed in {1}!", key, Instance.name);
                Debug.LogWarning(s);
                return;
            }
            Instance._orders.Remove(key);
        }

        /// <summary>
        /// A missing key is still added after the warning, so the call ends with the order stored
        /// either way.
        /// </summary>
        public static void Replace(string key, int order)
        {
            if (!Contains(key))
            {
                string s = string.Format("{0} is not existed in {1}!", key, Instance.name);
                Debug.LogWarning(s);
                Instance._orders.Add(key, order);
                return;
            }
            Instance._orders[key] = order;
        }

        public static void Clear()
        {
            // The keys are copied first because removing entries while enumerating the
            // dictionary's Keys collection would throw.
            List<string> keys = new List<string>(Instance._orders.Keys);
            foreach (var key in keys)
            {
                if (Instance._dontDestroyOnClear.Contains(key))
                {
                    //do nothing
                }
                else
                {
                    Remove(key);
                }
            }

            string s = string.Format("{0} has been cleared off.", Instance.name);
            Debug.Log(s);
        }

        /// <summary>
        /// Only records the key, whether or not it is in the table yet. Clear consults this list
        /// when it runs.
        /// </summary>
        public static void DontDestroyOnClear(string _key)
        {
            Instance._dontDestroyOnClear.Add(_key);
        }

    }
}
