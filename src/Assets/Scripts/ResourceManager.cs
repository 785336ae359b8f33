/*
 * Caches Unity objects under string keys in a lazily created singleton component, used through
 * instance methods on Instance. Get returns null with a warning for unknown keys. The generic
 * overloads cast with as, so a stored object of another type also yields null. GetOrInsert stores
 * the given object only for a new key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Oblarel.Triangle
{
    public class ResourceManager : MonoBehaviour
    {

        private static ResourceManager _instance;

        private Dictionary<string, Object> _objects = new Dictionary<string, Object>();

        /// <summary>
        /// The first read, or a read after the component is destroyed, builds a new GameObject
        /// holding it.
        /// </summary>
        public static ResourceManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("ResourceManager (Singleton)");
                    _instance = go.AddComponent<ResourceManager>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The warning text uses the component's GameObject name, which is "ResourceManager
        /// (Singleton)" when Instance created it.
        /// </summary>
        public T Get<T>(string _key) where T : Object
        {
            if (!Contains(_key))
            {
                string s = string.Format("{0} is not existed in {1}!", _key, name);
                Debug.LogWarning(s);
                return null;
            }
            return _objects[_key] as T;
        }

        public T Get<T>(string _key, Object _object) where T : Object
        {
            return Get(_key) as T;
        }

        public Object Get(string _key)
        {
            if (!Contains(_key))
            {
                string s = string.Format("{0} is not existed in {1}!", _key, name);
                Debug.LogWarning(s);
                return null;
            }
            return _objects[_key];
        }

        public T GetOrInsert<T>(string _key, Object _object) where T : Object
        {
            return GetOrInsert(_key, _object) as T;
        }

        /// <summary>
        /// For an existing key, the stored object is returned and the argument is discarded.
        /// </summary>
        public Object GetOrInsert(string _key, Object _object)
        {
            if (!Contains(_key))
            {
                Insert(_key, _object);
            }
            return _objects[_key];
        }

        public bool Contains(string _key)
        {
            return _objects.ContainsKey(_key);
        }

        public void Insert(string _key, Object _object)
        {
            if (Contains(_key))
            {
                string s = string.Format("{0} is already existed in {1}!", _key, name);
                Debug.LogWarning(s);
                return;
            }
            _objects.Add(_key, _object);
        }

        public void Remove(string _key)
        {
            if (!Contains(_key))
            {
                string s = string.Format("{0} is not existed in {1}!", _key, name);
                Debug.LogWarning(s);
                return;
            }
            _objects.Remove(_key);
        }

        /// <summary>
        /// A missing key is first added with null and then assigned, so the new object ends up
        /// stored either way.
        /// </summary>
        public void Replace(string _key, Object _object)
        {
            if (!Contains(_key))
            {
                string s = string.Format("{0} is not existed in {1}!", _key, name);
                Debug.LogWarning(s);
                _objects.Add(_key, null);
            }
            _objects[_key] = _object;
        }
    }
}
