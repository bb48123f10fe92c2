// Stand-in for the engine's UI: graphics with colour and cross-fades, texts, images and buttons.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        Color fadeFrom = Color.white, fadeTo = Color.white;
        float fadeStart, fadeDuration;
        bool fadeUnscaled;

        public RectTransform rectTransform => transform as RectTransform;

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            fadeFrom = crossFadeColor;
            fadeTo = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, fadeFrom.a);
            fadeUnscaled = ignoreTimeScale;
            fadeStart = ignoreTimeScale ? Time.unscaledTime : Time.time;
            fadeDuration = duration;
        }

        // The tint a cross-fade has reached, laid over color as the engine's canvas renderer does.
        public Color crossFadeColor
        {
            get
            {
                float elapsed = (fadeUnscaled ? Time.unscaledTime : Time.time) - fadeStart;
                return fadeDuration <= 0 ? fadeTo : Color.Lerp(fadeFrom, fadeTo, elapsed / fadeDuration);
            }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
