// Stand-in for Unity's UnityEngine.UI controls: Selectable, Navigation, Button, Toggle, ToggleGroup, Slider, Scrollbar, Dropdown, InputField; values hold and fire their events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None
        }

        public Mode mode { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        /// <summary>
        /// Nothing adds to this list here, so it stays empty; Unity lists each enabled Selectable.
        /// </summary>
        public static List<Selectable> allSelectables = new List<Selectable>();

        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; }

        /// <summary>
        /// Empty here; Unity makes this the EventSystem's selected object.
        /// </summary>
        public virtual void Select()
        {
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        private bool on;
        private ToggleGroup toggleGroup;

        public bool isOn
        {
            get { return on; }
            // Setting false turns it off here even when it is the group's last one on; Unity
            // refuses that unless the group's allowSwitchOff is set.
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                // The group turns the other toggles off (each fires its own event) before this one fires.
                if (on && toggleGroup != null && IsActive())
                {
                    toggleGroup.TurnOthersOff(this);
                }
                onValueChanged.Invoke(on);
            }
        }

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                toggleGroup = value;
                if (on && toggleGroup != null && IsActive())
                {
                    toggleGroup.TurnOthersOff(this);
                }
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        // As in Unity, only the active and enabled toggles whose group is this one take part.
        private List<Toggle> Members()
        {
            return GameObject.all.ToList()
                .SelectMany(go => go.GetComponents<Toggle>())
                .Where(t => t.isActiveAndEnabled && t.group == this)
                .ToList();
        }

        internal void TurnOthersOff(Toggle keep)
        {
            foreach (var t in Members())
            {
                if (t != keep)
                {
                    t.isOn = false;
                }
            }
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return Members().Where(t => t.isOn);
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();

        private float current;
        private float min;
        private float max = 1f;

        public float minValue
        {
            get { return min; }
            set
            {
                min = value;
                this.value = current;
            }
        }

        public float maxValue
        {
            get { return max; }
            set
            {
                max = value;
                // The value is clamped again to the new range.
                this.value = current;
            }
        }

        public float value
        {
            get { return current; }
            set
            {
                // Kept between minValue and maxValue.
                var v = Math.Max(min, Math.Min(value, max));
                if (v == current)
                {
                    return;
                }
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float>
        {
        }

        public ScrollEvent onValueChanged = new ScrollEvent();

        private float current;

        public float value
        {
            get { return current; }
            set
            {
                if (current == value)
                {
                    return;
                }
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        public DropdownEvent onValueChanged = new DropdownEvent();
        public Text captionText { get; set; }
        public List<OptionData> options { get; set; } = new List<OptionData>();

        private int current;

        public int value
        {
            get { return current; }
            // Unity clamps the index to the options and refreshes the caption; here any int is
            // stored and fired, and captionText is untouched.
            set
            {
                if (current == value)
                {
                    return;
                }
                current = value;
                onValueChanged.Invoke(value);
            }
        }

        public void AddOptions(List<string> texts)
        {
            foreach (var text in texts)
            {
                options.Add(new OptionData { text = text });
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            // Back to the first option, without firing onValueChanged.
            current = 0;
        }

        /// <summary>
        /// Empty; Unity writes the chosen option's text into captionText.
        /// </summary>
        public void RefreshShownValue()
        {
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        private string current = string.Empty;

        public string text
        {
            get { return current; }
            // A null is stored as given here; Unity turns it into an empty string.
            set
            {
                if (current == value)
                {
                    return;
                }
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
