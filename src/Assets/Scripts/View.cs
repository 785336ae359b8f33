using UnityEngine;
using System;
using System.Collections.Generic;

namespace Oblarel.Triangle
{
    public class View : MonoBehaviour, IView
    {
        protected Dictionary<string, Component> pq;
        protected Dictionary<string, Component> components { get { return pq; } set { pq = value; } }
        protected Dictionary<string, Component> _components { get { return pq; } set { pq = value; } }
        protected Dictionary<string, Component> elements { get { return pq; } set { pq = value; } }

        public virtual void Close()
        {
            this.Dispose();
        }
        public event EventHandler OnDisposed;
        public virtual void Dispose()
        {
            Debug.LogFormat("[{0}] Dispose.", this.name);
            GameObject.Destroy(this.gameObject);
            if (this.OnDisposed != null)
                this.OnDisposed(this, EventArgs.Empty);
        }
    }
}
