// Stand-in for the Unity engine: UnityEvents, the UI components (state and events, no drawing)
// and TextMeshPro's text, input field and dropdown.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        internal abstract void CopyFrom(UnityEventBase other);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private List<Action> calls = new List<Action>();
        public void AddListener(Action call) => calls.Add(call);
        public void RemoveListener(Action call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var c in calls.ToList()) c(); }
        internal override void CopyFrom(UnityEventBase other) => calls = new List<Action>(((UnityEvent)other).calls);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private List<Action<T0>> calls = new List<Action<T0>>();
        public void AddListener(Action<T0> call) => calls.Add(call);
        public void RemoveListener(Action<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg) { foreach (var c in calls.ToList()) c(arg); }
        internal override void CopyFrom(UnityEventBase other) => calls = new List<Action<T0>>(((UnityEvent<T0>)other).calls);
    }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public static class RectTransformUtility
    {
        /// <summary>Maps a screen point into the rectangle's local space, the rectangle centred on the screen.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The rect and cam arguments are ignored, and the call always returns true. Unity
            // measures from the rectangle's own pivot through the camera and returns false when
            // the point misses its plane.
            localPoint = screenPoint - new Vector2(Screen.width / 2f, Screen.height / 2f);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Material material;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : Events.UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        private bool isOnValue;

        /// <summary>Setting a new value fires onValueChanged; turning one on turns the others of its group off.</summary>
        public bool isOn
        {
            get => isOnValue;
            set
            {
                if (isOnValue == value) return;
                isOnValue = value;
                // allowSwitchOff is never read, so the last toggle that is on in a group can be
                // turned off. Unity's Toggle keeps one on in that case.
                if (value && group != null)
                    foreach (var other in Object.FindObjectsByType<Toggle>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                        if (other != this && other.group == group) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
        public void SetIsOnWithoutNotify(bool value) => isOnValue = value;
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : Events.UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f;
        public float maxValue = 1f;
        private float valueField;

        public float value
        {
            get => valueField;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (valueField == v) return;
                valueField = v;
                onValueChanged.Invoke(v);
            }
        }
        public void SetValueWithoutNotify(float v) => valueField = Mathf.Clamp(v, minValue, maxValue);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public TMP_Text textComponent;
        private string textValue = "";

        public string text
        {
            get => textValue;
            set
            {
                value ??= "";
                if (textValue == value) return;
                textValue = value;
                if (textComponent != null) textComponent.text = value;
            }
        }
    }

    public class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        [Serializable] public class DropdownEvent : UnityEngine.Events.UnityEvent<int> { }
        [Serializable] public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        public TMP_Text captionText;
        private int valueField;

        /// <summary>Clamped to the options; a new value fires onValueChanged.</summary>
        public int value
        {
            get => valueField;
            set
            {
                int v = Math.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (valueField == v) return;
                valueField = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }
        /// <summary>
        /// Neither ClearOptions nor AddOptions updates captionText here. TextMeshPro's dropdown
        /// calls RefreshShownValue after changing its options.
        /// </summary>
        public void ClearOptions() { options.Clear(); valueField = 0; }
        public void AddOptions(List<string> texts) => options.AddRange(texts.Select(t => new OptionData(t)));
        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = valueField < options.Count ? options[valueField].text : "";
        }
    }
}
