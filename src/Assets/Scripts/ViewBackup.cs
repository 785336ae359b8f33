/*
 * Keeps a tree of views: each gets a GUID id in Awake, and children are created under its
 * transform with parent set to this view. A child enters the parent's children list only when its
 * own Initialize runs, so FindChild and RemoveChild see it only after that. Terminate removes a
 * view from its parent's list and destroys it, and Eliminate schedules Terminate through Invoke.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using B2Engine;
using System;
using System.Collections.Generic;

namespace Oblarel.Triangle
{
    public class ViewBackup : MonoBehaviour
    {
        public RectTransform rectTransform;
        public string id;
        public List<ViewBackup> children;
        public MonoBehaviour parent;

        public ViewBackup FindChild(string _id)
        {
            return this.children.Find(_c => _c.id == _id);
        }
        public T FindChild<T>(string _id) where T : ViewBackup
        {
            return this.FindChild(_id) as T;
        }

        protected virtual void Awake()
        {
            this.rectTransform = this.gameObject.GetComponent<RectTransform>();
            this.id = this.GenerateID();
            this.children = new List<ViewBackup>();
        }

        protected virtual void OnDestroy()
        {

        }

        private string GenerateID()
        {
            return Guid.NewGuid().ToString();
        }
        /// <summary>
        /// Must be called after AddChild, which sets parent but does not register the child.
        /// </summary>
        public virtual void Initialize()
        {
            var parent = this.parent as ViewBackup;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }

        /// <summary>
        /// The new object stretches over the parent with zero margins, and its name joins the type
        /// name with the RectTransform's hash code.
        /// </summary>
        public T AddChild<T>() where T : ViewBackup
        {
            var o = new GameObject();
            o.transform.SetParent(this.transform, false);
            var rect = o.AddComponent<RectTransform>();
            rect.name = string.Format("{0} ({1})", typeof(T).Name, rect.GetHashCode());
            rect.SetParent(this.transform, false);
            rect.SetAnchor(Anchor.HStretch | Anchor.VStretch);
            rect.SetMargin(0f, 0f, 0f, 0f);
            var child = rect.gameObject.AddComponent<T>();
            child.parent = this;
            return child;
        }
        /// <summary>
        /// Replaces the GUID that Awake assigned during AddComponent.
        /// </summary>
        public T AddChild<T>(string _id) where T : ViewBackup
        {
            var child = this.AddChild<T>();
            child.id = _id;
            return child;
        }

        public T AddChild<T>(UnityEngine.Object _layout) where T : ViewBackup
        {
            var o = GameObject.Instantiate(_layout) as GameObject;
            o.name = string.Format("{0} ({1})", typeof(T).Name, o.GetHashCode());
            o.transform.SetParent(this.transform, false);
            var child = o.AddComponent<T>();
            child.parent = this;
            return child;
        }
        public T AddChild<T>(string _id, UnityEngine.Object _layout) where T : ViewBackup
        {
            var child = this.AddChild<T>(_layout);
            child.id = _id;
            return child;
        }

        /// <summary>
        /// List.Find returns null when no child has the id, so the id must belong to an initialized
        /// child.
        /// </summary>
        public void RemoveChild(string _id)
        {
            var _child = FindChild(_id);
            _child.Terminate();
        }

        public virtual void Eliminate()
        {
            // A zero delay defers Terminate through Invoke rather than calling it now; PopupBox
            // overrides this with a one-second delay.
            this.Invoke("Terminate", 0);
        }
        public virtual void Terminate()
        {
            var message = string.Format("Terminate ({0})", this.name);
            Debug.Log(message);
            var parent = this.parent as ViewBackup;
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            // Deactivating first stops updates at once, since Destroy takes effect only at the end
            // of the frame.
            this.gameObject.SetActive(false);
            GameObject.Destroy(this);
            GameObject.Destroy(this.gameObject);
        }
    }
}
