// Stand-in for UnityEngine.UI selectables (Button, Toggle, Slider, Dropdown, InputField): headless; the host
// "taps" by invoking onClick; value setters fire onValueChanged when the value changes, as Unity's do.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        Graphic _target;
        bool _targetSet;
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };

        // Until assigned, the Graphic on the same object (what Unity's editor assigns when a Selectable is added).
        public Graphic targetGraphic
        {
            get => _targetSet ? _target : GetComponent<Graphic>();
            set { _target = value; _targetSet = true; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool _isOn;
        public bool isOn
        {
            get => _isOn;
            set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        float _value;
        public float value
        {
            get => _value;
            set
            {
                float v = Math.Clamp(value, 0f, 1f);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
        public float normalizedValue { get => _value; set => this.value = value; }
    }

    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        int _value;
        public int value
        {
            get => _value;
            set { if (_value == value) return; _value = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Name = 5 }
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public ContentType contentType { get; set; }
        public int characterLimit { get; set; }
        public bool readOnly { get; set; }
        string _text = "";

        // Assigned text passes the content type's validation and is cut to characterLimit (0 = no limit).
        public string text
        {
            get => _text;
            set
            {
                string s = "";
                foreach (char c in value ?? "")
                {
                    if (characterLimit > 0 && s.Length >= characterLimit) break;
                    char v = contentType == ContentType.Name ? NameChar(s, c) : c;
                    if (v != '\0') s += v;
                }
                _text = s;
            }
        }

        // Name: letters, single spaces and apostrophes between them; each word starts upper case, the rest lower.
        static char NameChar(string s, char c)
        {
            char prev = s.Length > 0 ? s[s.Length - 1] : ' ';
            if (char.IsLetter(c)) return prev == ' ' ? char.ToUpperInvariant(c) : char.ToLowerInvariant(c);
            return (c == ' ' || c == '\'') && prev != ' ' && prev != '\'' ? c : '\0';
        }
    }
}
