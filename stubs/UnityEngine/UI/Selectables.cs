// Stand-in for the Unity engine: Selectable, Slider and Toggle. They keep their values and raise their events when a value changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float minValueField;
        private float maxValueField = 1f;
        private bool wholeNumbersField;
        private float valueField;

        /// <summary>
        /// Instantiate gives the copy an event holding the same listeners, unlike Unity, where
        /// listeners added with AddListener are not copied.
        /// </summary>
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get => minValueField; set { minValueField = value; Set(valueField, true); } }

        public float maxValue { get => maxValueField; set { maxValueField = value; Set(valueField, true); } }

        public bool wholeNumbers { get => wholeNumbersField; set { wholeNumbersField = value; Set(valueField, true); } }

        public float value { get => wholeNumbersField ? MathF.Round(valueField) : valueField; set => Set(value, true); }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        // A copy made by Instantiate gets its own event, holding the same listeners.
        internal override void OnCloned(Func<object, object> remap) => onValueChanged = (SliderEvent)onValueChanged.CloneEvent();

        private void Set(float input, bool notify)
        {
            float clamped = input < minValueField ? minValueField : input > maxValueField ? maxValueField : input;
            if (wholeNumbersField)
            {
                clamped = MathF.Round(clamped);
            }
            if (clamped == valueField)
            {
                return;
            }
            valueField = clamped;
            if (notify)
            {
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        /// <summary>
        /// No toggle group is kept. In Unity, turning on a grouped toggle turns the group's other
        /// toggles off; here each toggle changes alone.
        /// </summary>
        private bool isOnField;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn { get => isOnField; set => Set(value, true); }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        // A copy made by Instantiate gets its own event, holding the same listeners.
        internal override void OnCloned(Func<object, object> remap) => onValueChanged = (ToggleEvent)onValueChanged.CloneEvent();

        private void Set(bool value, bool notify)
        {
            if (isOnField == value)
            {
                return;
            }
            isOnField = value;
            if (notify)
            {
                onValueChanged.Invoke(value);
            }
        }
    }
}
