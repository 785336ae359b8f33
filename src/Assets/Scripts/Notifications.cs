/*
 * Queues notifications so that one panel is shown while later ones wait. Push creates a panel from
 * a prefab on the screen-space-camera canvas and appends it to a static list. The panel is shown
 * at once if the list was empty; otherwise it is left parked. When a panel terminates, its
 * callback removes it and calls Next, which shows whatever is now first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using B2Engine;

namespace Oblarel.Triangle
{
    public class Notifications
    {
        #region Accessiblies

        /// <summary>
        /// The first element is the panel currently shown; the rest wait in push order.
        /// </summary>
        static List<Common.UI.Notification> _notifications;

        #endregion

        #region Constructors

        static Notifications ()
        {
            _notifications = new List<Common.UI.Notification>();
        }

        #endregion

        #region Setters

        public static Common.UI.Notification Push (Sprite image)
        {
            // Each content overload uses a 3-second duration and inserts its content after the
            // panel has already been shown or parked.
            var notification = Push(3f);
            notification.Insert(image);
            return notification;
        }

        public static Common.UI.Notification Push (Sprite image, string text)
        {
            var notification = Push(3f);
            notification.Insert(image);
            notification.Insert(text);
            return notification;
        }

        public static Common.UI.Notification Push (Sprite imageA, Sprite imageB)
        {
            var notification = Push(3f);
            notification.Insert(imageA);
            notification.Insert(imageB);
            return notification;
        }

        public static Common.UI.Notification Push (string text)
        {
            var notification = Push(3f);
            notification.Insert(text);
            return notification;
        }

        public static Common.UI.Notification Push (string textA, string textB)
        {
            var notification = Push(3f);
            notification.Insert(textA);
            notification.Insert(textB);
            return notification;
        }

        public static Common.UI.Notification Push (float duration)
        {
            var canvas = Program.GetCanvas(RenderMode.ScreenSpaceCamera);
            var container = canvas.transform;

            // Create alert from loaded prefab
            var layout = Resources.Load("Layouts/Common/notification");
            // The object is activated before AddComponent, so the Notification's Awake runs there
            // and Initialize can use its cached components.
            var component = UnityEngine.Object.Instantiate(layout) as GameObject;
            component.transform.SetParent(container, false);
            component.gameObject.SetActive(true);

            // Rename
            component.name = string.Format("Notification ({0})", component.GetHashCode());

            // Initialized
            var notification = component.AddComponent<Common.UI.Notification>();
            notification.duration = duration;
            notification.Initialize();
            // Example: pushing A then B shows A and parks B. After A's 3 seconds and its
            // 0.5-second slide-out, A's callback removes it from the list and Next shows B.
            notification.onTerminated += () =>
            {
                // Remove notification from tracked list
                _notifications.Remove(notification);
                Next();
            };

            // Set state by depend on tracked list
            if (_notifications.Count > 0)
            {
                notification.Hide();
            }
            else
            {
                notification.Show();
            }

            // Add notification to tracked list
            _notifications.Add(notification);

            return notification;
        }

        #endregion

        #region Getters

        /// <summary>
        /// Shows the head of the list, and does nothing when the list is empty.
        /// </summary>
        public static void Next ()
        {
            if (_notifications.Count == 0) return;

            _notifications[0].Show();
        }

        #endregion
    }
}
