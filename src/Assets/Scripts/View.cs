/*
 * Base view that holds a name-keyed component dictionary under two alias properties, and closes by
 * destroying its game object and raising OnDisposed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Oblarel.Triangle
{
    public class View : MonoBehaviour, IView
    {
        protected Dictionary<string, Component> _components;
        protected Dictionary<string, Component> components { get { return _components; } set { _components = value; } }
        protected Dictionary<string, Component> elements { get { return _components; } set { _components = value; } }

        public virtual void Close()
        {
            this.Dispose();
        }
        public event EventHandler OnDisposed;
        /// <summary>
        /// Destroy takes effect at the end of the frame, so OnDisposed handlers still find the
        /// object alive.
        /// </summary>
        public virtual void Dispose()
        {
            Debug.LogFormat("[{0}] Dispose.", this.name);
            GameObject.Destroy(this.gameObject);
            if (this.OnDisposed != null)
                this.OnDisposed(this, EventArgs.Empty);
        }
    }
}
