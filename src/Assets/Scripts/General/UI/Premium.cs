/*
 * Runs the premium store screen. Awake looks up the layout's controls, starts an IAPManager and
 * wires the buttons. When the manager reports products, a ProductBox is cloned from a template for
 * each accepted product id, and the no-ads receipt state is copied into PlayerPrefs. A product box
 * click starts a purchase through the manager's controller. The restore button stays disabled from
 * its click until the manager reports the result, which also builds a confirm popup.
 */
using B2Engine;
using Oblarel.Triangle.Common.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Oblarel.Triangle.General.UI
{
    public class Premium : View
    {
        public event EventHandler OnRestoreButtonClicked;
        public event EventHandler OnBackButtonClicked;

        private IAPManager _iapManager;

        /// <summary>
        /// Loads the layout prefab from Resources, clones it and attaches this view. Unity runs
        /// Awake inside AddComponent when the clone is active, so the returned view already has its
        /// controls wired.
        /// </summary>
        public static Premium Create()
        {
            UnityEngine.Object origin = Resources.Load("Layouts/General/Premium");
            GameObject target = Instantiate(origin) as GameObject;
            target.name = "Premium";

            return target.AddComponent<Premium>();
        }

        private void Awake()
        {
            // Keys take the form "child@Type" and are cast back to that type at each use. If the
            // layout lacks a child, Transform.Find returns null and Awake throws here.
            components = new Dictionary<string, Component>();
            components.Add("Root@CanvasGroup", gameObject.GetComponent<CanvasGroup>());
            components.Add("Restore@Button", transform.Find("Restore").GetComponent<Button>());
            components.Add("Content@RectTransform", transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>());
            components.Add("Back@Button", transform.Find("Back").GetComponent<Button>());
            
            _iapManager = new IAPManager();
            _iapManager.onProductsRetrieved = OnProductsRetrieved;
            _iapManager.Initialize();

            // Bind Event(s)
            OnRestoreButtonClicked += (sender, e) => AudioPlayer.Play("SFX.Click");
            OnBackButtonClicked += (sender, e) => AudioPlayer.Play("SFX.Click");

            // Bind Listener(s)
            (components["Restore@Button"] as Button).onClick.AddListener(delegate ()
            {
                // The restore callback is set on each click, right before the request. The button
                // is then disabled until OnTransactionsRestored turns it back on, so it cannot
                // start a second restore in the meantime.
                _iapManager.onTransactionsRestored = OnTransactionsRestored;
                _iapManager.RestorePurchases();

                (components["Restore@Button"] as Button).interactable = false;

                if (OnRestoreButtonClicked != null)
                {
                    OnRestoreButtonClicked(this, EventArgs.Empty);
                }
            });

            (components["Back@Button"] as Button).onClick.AddListener(delegate ()
            {
                if (OnBackButtonClicked != null)
                {
                    OnBackButtonClicked(this, EventArgs.Empty);
                }
            });

            // Setup Localization(s)
            transform.Find("Back/Label").GetComponent<Text>().text = Localization.Get("Common.Back");
        }

        /// <summary>
        /// Builds a confirm popup parented to this view with worldPositionStays false, so it keeps
        /// its layout-local placement. The success or error text is chosen by the flag, and in
        /// either case the restore button becomes clickable again.
        /// </summary>
        private void OnTransactionsRestored(bool success)
        {
            PopupBox dialog = PopupBox.Create();
            dialog.transform.SetParent(transform, false);
            dialog.type = PopupBox.Type.Confirm;

            if (success)
            {
                dialog.SetSubject(Localization.Get("IAP.RestorePurchases.Success.Subject"));
                dialog.SetMessage(Localization.Get("IAP.RestorePurchases.Success.Message"));
            }
            else
            {
                dialog.SetSubject(Localization.Get("IAP.RestorePurchases.Error.Subject"));
                dialog.SetMessage(Localization.Get("IAP.RestorePurchases.Error.Message"));
            }

            (components["Restore@Button"] as Button).interactable = true;
        }

        /// <summary>
        /// Only ids in the accepted list get a box. NoAds is rewritten on every retrieval: a
        /// catalogue holding no-ads with a receipt, the crystal pack and one other id yields two
        /// boxes and NoAds = 1. The same catalogue without that receipt sets NoAds = 0.
        /// </summary>
        private void OnProductsRetrieved(Product[] products)
        {
            Debug.Log("[Premium] Products Retrieved");

            List<string> accepted = new List<string>();
            accepted.Add("com.oblarel.triangle.noads");
            accepted.Add("com.oblarel.triangle.crystal_pack.01");

            // Create a product box for each useable products
            foreach (Product product in products)
            {
                if (accepted.Exists(i => i == product.definition.id))
                {
                    AddProduct(product);
                    switch (product.definition.id)
                    {
                        case "com.oblarel.triangle.noads":
                            int value = product.hasReceipt ? 1 : 0;
                            PlayerPrefs.SetInt("NoAds", value);
                            break;
                        default:
                            break;
                    }
                }                
            }
        }

        /// <summary>
        /// Alpha is set to 0 first, so the fade in Show starts from invisible rather than from the
        /// prefab's alpha.
        /// </summary>
        private void Start()
        {
            (components["Root@CanvasGroup"] as CanvasGroup).alpha = 0;
            Show();
        }

        /// <summary>
        /// Runs two 0.5 second tweens on this object. One takes root alpha from 0 to 1. The other
        /// slides the back button on x from its current position to 0, keeping its y.
        /// </summary>
        public void Show()
        {
            Tween.Create(gameObject, Easing.Linear, 0F, 1F, 0.5F).onValueChanged += delegate (System.ValueType value)
            {
                (components["Root@CanvasGroup"] as CanvasGroup).alpha = (float)value;
            };

            Vector2 source = (components["Back@Button"].transform as RectTransform).anchoredPosition;
            Vector2 target = new Vector2(0F, source.y);
            Tween.Create(gameObject, Easing.EaseOutQuad, source, target, 0.5F).onValueChanged += delegate (System.ValueType value)
            {
                (components["Back@Button"].transform as RectTransform).anchoredPosition = (Vector2) value;
            };
        }

        public void Hide()
        {
            Tween.Create(gameObject, Easing.Linear, 1F, 0F, 0.5F).onValueChanged += delegate (System.ValueType value)
            {
                (components["Root@CanvasGroup"] as CanvasGroup).alpha = (float)value;
            };

            Vector2 source = (components["Back@Button"].transform as RectTransform).anchoredPosition;
            Vector2 target = new Vector2(-480F, source.y);
            Tween.Create(gameObject, Easing.EaseOutQuad, source, target, 0.5F).onValueChanged += delegate (System.ValueType value)
            {
                (components["Back@Button"].transform as RectTransform).anchoredPosition = (Vector2)value;
            };
        }

        /// <summary>
        /// The completion callback is set before the controller starts the purchase;
        /// OnPurchaseCompleted only logs the result.
        /// </summary>
        public void Purchase(Product _product)
        {
            Debug.Log("[Premium] Purchase");

            _iapManager.onPurchaseCompleted = OnPurchaseCompleted;
            _iapManager.controller.InitiatePurchase(_product);
        }

        private void OnPurchaseCompleted(PurchaseProcessingResult _result)
        {
            Debug.LogFormat("[Premium] Purchase Completed ({0})", _result);
        }

        /// <summary>
        /// Clones the template row inside the scroll content and names it after the localized
        /// title. The clone is activated and parented under the content without keeping world
        /// position, so the layout places it. Its click calls Purchase with the product captured
        /// here.
        /// </summary>
        private ProductBox AddProduct(Product product)
        {
            // Setup Model(s)
            Transform categories = components["Content@RectTransform"].transform;

            Transform template = transform.Find("Scroll View/Viewport/Content/ProductBox (Template)");
            GameObject origin = Instantiate(template.gameObject) as GameObject;
            origin.name = string.Format("ProductBox[{0}]", product.metadata.localizedTitle);
            origin.SetActive(true);

            // Bind Event(s)
            ProductBox target = origin.GetComponent<ProductBox>();
            target.transform.SetParent(categories, false);

            // Bind Listener(s)
            target.onClick.AddListener(delegate ()
            {
                Purchase(product);
            });

            // Setup View(s)
            target.subject.text = product.metadata.localizedTitle;
            target.cost.text = product.metadata.localizedPriceString;

            return target;
        }

        /// <summary>
        /// Interaction is cut off first so the fading screen ignores clicks. Dispose runs by name
        /// after 1 second, once the 0.5 second hide tweens have had time to finish.
        /// </summary>
        public override void Close()
        {
            (components["Root@CanvasGroup"] as CanvasGroup).interactable = false;

            // Hide dialog
            Hide();

            // Terminate dialog
            Invoke("Dispose", 1.0F);
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
