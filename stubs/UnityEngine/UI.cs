// Unity engine stand-in: the UI components, events and image effect the scripts reference.
// Nothing is drawn; the host prints what they hold.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        float fill = 1;

        // Unity keeps the fill between 0 and 1.
        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize = 14;
    }

    public class Toggle : Behaviour
    {
        bool value;
        public ToggleEvent onValueChanged = new ToggleEvent();

        // A changed value raises onValueChanged.
        public bool isOn
        {
            get { return value; }
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        public class ToggleEvent : UnityEvent<bool> { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Present so the scripts' using lines resolve; no script loads scenes.
    public static class SceneManager { }
}

namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    public class EdgeDetectionColor : MonoBehaviour
    {
        public Color edgesColor = Color.white;
    }
}
