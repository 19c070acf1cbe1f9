// A plain stand-in of Unity's engine: the UI components, events and pointer handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action calls;

        public void AddListener(Action call)
        {
            calls += call;
        }

        public void Invoke()
        {
            calls?.Invoke();
        }
    }

    public class UnityEvent<T>
    {
        Action<T> calls;

        public void AddListener(Action<T> call)
        {
            calls += call;
        }

        public void Invoke(T value)
        {
            calls?.Invoke(value);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Text : Component
    {
        public string text = "";
    }

    public class Selectable : Component
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class ToggleGroup : Component
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public IEnumerable<Toggle> ActiveToggles()
        {
            return toggles.Where(t => t.isOn);
        }
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        ToggleGroup toggleGroup;
        bool on;

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                toggleGroup = value;
                value?.toggles.Add(this);
            }
        }

        /// <summary>
        /// Switching one on switches the others in its group off first, so it is already on when
        /// their events fire.
        /// </summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                if (on && toggleGroup != null)
                {
                    foreach (Toggle other in toggleGroup.ActiveToggles().Where(t => t != this).ToList())
                    {
                        other.isOn = false;
                    }
                }
                onValueChanged.Invoke(on);
            }
        }
    }

    public class Slider : Selectable
    {
        public float minValue, maxValue = 1;
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float current;

        public float value
        {
            get { return current; }
            set
            {
                float next = Math.Clamp(value, minValue, maxValue);
                if (wholeNumbers)
                {
                    next = (float)Math.Round(next);
                }
                if (next != current)
                {
                    current = next;
                    onValueChanged.Invoke(current);
                }
            }
        }
    }
}
