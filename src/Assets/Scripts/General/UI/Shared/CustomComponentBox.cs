/*
 * Shows one custom-component entry in a list and lets a pool recycle it. `Awake` caches the child
 * components in a dictionary keyed "Path@Type", which every other member reads. `Overwrite` copies
 * a model's id, type, subject and creator into the view and starts an asynchronous thumbnail load.
 * The `format` setter and `Assign` control the type, currency and medal badges. `Recycle` hides
 * the box and marks it `reusable`, and `Reuse` reactivates and repaints it.
 */
using B2Engine;
using UnityEngine;
using Transform = UnityEngine.Transform;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using Oblarel.Triangle.Models;

namespace Oblarel.Triangle.General.UI.Shared
{
    public class CustomComponentBox : MonoBehaviour
    {
        /// <summary>
        /// Keys combine a child path with the stored component type, such as "Medal.Place@Text".
        /// The entries exist only after `Awake`.
        /// </summary>
        private Dictionary<string, Component> _components;
        /// <summary>
        /// Reads `_model`, so it throws until `Overwrite` has run.
        /// </summary>
        public int Order => _model.order;
        public CustomComponent.Type type;
        public string id;
        private CustomComponent _model;
        public bool reusable;
        public MonoBehaviour parent;

        /// <summary>
        /// Exposes the "Hitbox" button's event. `Recycle` removes all its listeners so that a
        /// reused box keeps no old handlers.
        /// </summary>
        public Button.ButtonClickedEvent onClick => (_components["Hitbox@Button"] as Button).onClick;

        /// <summary>
        /// Write-only. Standard shows the type icon, Sale shows only the currency, and Rank shows
        /// the type icon and the medal.
        /// </summary>
        public Format format
        {
            set
            {
                switch(value)
                {
                    case Format.Standard:
                        (_components["Type@RectTransform"] as Transform).gameObject.SetActive(true);
                        (_components["Currency@RectTransform"] as Transform).gameObject.SetActive(false);
                        (_components["Medal@RectTransform"] as Transform).gameObject.SetActive(false);
                        break;
                    case Format.Sale:
                        (_components["Type@RectTransform"] as Transform).gameObject.SetActive(false);
                        (_components["Currency@RectTransform"] as Transform).gameObject.SetActive(true);
                        (_components["Medal@RectTransform"] as Transform).gameObject.SetActive(false);
                        break;
                    case Format.Rank:
                        (_components["Type@RectTransform"] as Transform).gameObject.SetActive(true);
                        (_components["Currency@RectTransform"] as Transform).gameObject.SetActive(false);
                        (_components["Medal@RectTransform"] as Transform).gameObject.SetActive(true);
                        break;
                }
            }
        }

        public enum Format
        {
            Standard,
            Sale,
            Rank,
        }

        /// <summary>
        /// Writes the number as the place and picks a suffix from it.
        /// </summary>
        public void Assign(int _value)
        {
            var place = (_components["Medal.Place@Text"] as Text);
            place.text = _value.ToString("0");
            var ordinal = (_components["Medal.Ordinal@Text"] as Text);
            // Teens pass the whole value, which is at least 10 and so never matches 1 to 3. For
            // example, 112 has tens digit 1, so it falls to "TH". 23 gives 3, so "RD". 101 has
            // tens digit 0, so it gives 1 and "ST". Negative values reach the default.
            switch(_value % 100 / 10 == 1 ? _value : _value % 10) // 11th to 13th, but 21st, 22nd, 23rd
            {
                case 1:
                    ordinal.text = "ST";
                    break;
                case 2:
                    ordinal.text = "ND";
                    break;
                case 3:
                    ordinal.text = "RD";
                    break;
                default:
                    ordinal.text = "TH";
                    break;
            }
        }

        /// <summary>
        /// Failed thumbnail loads are only logged, and the previous sprite stays.
        /// </summary>
        public void Overwrite(CustomComponent model)
        {
            _model = model;
            id = model.id;
            // The model's raw type value is cast straight to the enum.
            type = (CustomComponent.Type)model.type;

            var _thumbnail = _components["Thumbnail@Image"] as Image;
            Assets.Load<Sprite>(model.thumbnail, (Sprite _sprite) =>
                                {
                                    _thumbnail.sprite = _sprite;
                                }, (string _error) => 
                                {
                                    Debug.Log(_error);
                                });

            var _subject = _components["Subject@Text"] as Text;
            _subject.text = model.subject;

            var _creator = _components["Creator@Text"] as Text;
            _creator.text = model.creator;

            // `SetupCurrency` reads `id`, so it depends on `id` being assigned above.
            SetupType();
            SetupCurrency();
        }

        /// <summary>
        /// Each lookup path must exist under this object, because the casts elsewhere assume these
        /// entries are present.
        /// </summary>
        protected virtual void Awake()
        {
            _components = new Dictionary<string, Component>();
            _components.Add("Subject@Text", transform.Find<Text>("Subject"));
            _components.Add("Creator@Text", transform.Find<Text>("Creator"));
            _components.Add("Type@RectTransform", transform.Find<RectTransform>("Type"));
            _components.Add("Type.Icon@Image", transform.Find<Image>("Type/Icon"));
            _components.Add("Currency@RectTransform", transform.Find<RectTransform>("Currency"));
            _components.Add("Currency.Icon@Image", transform.Find<Image>("Currency/Icon"));
            _components.Add("Hitbox@Button", transform.Find<Button>("Hitbox"));
            _components.Add("Thumbnail@Button", transform.Find<Button>("Thumbnail"));
            _components.Add("Thumbnail@Image", transform.Find<Image>("Thumbnail/Viewport/Image"));
            _components.Add("Medal@RectTransform", transform.Find<RectTransform>("Medal"));
            _components.Add("Medal.Place@Text", transform.Find<Text>("Medal/Place"));
            _components.Add("Medal.Ordinal@Text", transform.Find<Text>("Medal/Ordinal"));
        }

        public virtual void Initialize()
        {
            Refresh();
        }

        /// <summary>
        /// The counterpart to `Recycle`: it repaints the badges but does not restore click
        /// listeners, so callers must subscribe to `onClick` again.
        /// </summary>
        public void Reuse()
        {
            gameObject.SetActive(true);
            reusable = false;
            Refresh();
        }

        public virtual void Refresh()
        {
            SetupType();
            SetupCurrency();
        }

        /// <summary>
        /// Derives the cache key and texture path from the enum member name. For a member named
        /// Xyz, that gives key "Customize.Xyz" and file "xyz" in the CustomComponentBox textures
        /// folder.
        /// </summary>
        private void SetupType()
        {
            var _key = type.ToString();
            var _name = char.ToLowerInvariant(_key[0]) + _key.Substring(1);
            var _location = string.Format("Customize.{0}", _key);
            var _path = string.Format("Textures/General/UI/CustomComponentBox/{0}", _name);
            var _type = _components["Type.Icon@Image"] as Image;
            // `Resources.Load` is an argument, so it runs on every call even when the key is
            // already cached.
            _type.sprite = ResourceManager.Instance.GetOrInsert<Sprite>(_location, Resources.Load<Sprite>(_path));
        }

        /// <summary>
        /// Owned components use the "Bought" icon ("Customize.Bought", file "bought"); others use
        /// "TrianglePoint" (file "trianglePoint").
        /// </summary>
        private void SetupCurrency()
        {
            string _key;
            if(Preferences.Instance.HasCustomComponent(id))
            {
                _key = "Bought";
            }
            else
            {
                _key = "TrianglePoint";
            }
            var _name = char.ToLowerInvariant(_key[0]) + _key.Substring(1);
            var _location = string.Format("Customize.{0}", _key);
            var _path = string.Format("Textures/General/UI/CustomComponentBox/{0}", _name);
            var _type = _components["Currency.Icon@Image"] as Image;
            _type.sprite = ResourceManager.Instance.GetOrInsert<Sprite>(_location, Resources.Load<Sprite>(_path));
        }

        /// <summary>
        /// Clears listeners before deactivating and marking the box free for reuse.
        /// </summary>
        public void Recycle()
        {
            onClick.RemoveAllListeners();
            gameObject.SetActive(false);
            reusable = true;
        }
    }
}
