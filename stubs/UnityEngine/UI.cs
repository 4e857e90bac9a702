// Stand-in for Unity's uGUI (UnityEngine.UI), UnityEvents and CanvasRenderer. Nothing is drawn;
// the player's screen lists the active Texts and Buttons. CrossFadeAlpha moves the renderer's
// alpha over time and lands exactly on the target, as Unity's tween does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed partial class CanvasRenderer : Component
    {
        private static readonly List<Fade> _fades = new List<Fade>();
        private static bool _hooked;
        private float _alpha = 1f;
        private Color _color = Color.white;

        private class Fade { public CanvasRenderer Renderer; public float From, To, Duration, Elapsed; public bool IgnoreTimeScale; }

        public float GetAlpha() { return _alpha; }
        public void SetAlpha(float alpha) { _alpha = alpha; }
        public Color GetColor() { return _color; }
        public void SetColor(Color color) { _color = color; }
        public bool cull { get; set; }

        internal void StartFade(float to, float duration, bool ignoreTimeScale, bool active)
        {
            _fades.RemoveAll(f => f.Renderer == this);
            if (duration <= 0f || !active)
            {
                _alpha = to;
                return;
            }
            if (!_hooked)
            {
                _hooked = true;
                Engine.Tickers.Add(Tick);
                Engine.OnReset += () => _fades.Clear();
            }
            _fades.Add(new Fade { Renderer = this, From = _alpha, To = to, Duration = duration, IgnoreTimeScale = ignoreTimeScale });
        }

        private static void Tick(float scaled, float unscaled)
        {
            foreach (Fade f in _fades.ToArray())
            {
                // The tween stops with its object, as Unity's tween coroutine does.
                if (f.Renderer._destroyed || !f.Renderer._gameObject.activeInHierarchy) { _fades.Remove(f); continue; }
                f.Elapsed += f.IgnoreTimeScale ? unscaled : scaled;
                if (f.Elapsed >= f.Duration)
                {
                    f.Renderer._alpha = f.To;
                    _fades.Remove(f);
                }
                else f.Renderer._alpha = Mathf.Lerp(f.From, f.To, f.Elapsed / f.Duration);
            }
        }
    }

    public sealed partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> _calls = new List<Delegate>();
        public void RemoveAllListeners() { _calls.Clear(); }
        /// <summary>
        /// Always 0, because this stub keeps no listeners set in the Inspector; Unity counts those
        /// persistent listeners.
        /// </summary>
        public int GetPersistentEventCount() { return 0; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { _calls.Add(call); }
        public void RemoveListener(UnityAction call) { _calls.Remove(call); }
        public void Invoke() { foreach (UnityAction call in _calls.ToArray()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { _calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _calls.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in _calls.ToArray()) call(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { _calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { _calls.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in _calls.ToArray()) call(arg0, arg1); }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    public enum Transition { None, ColorTint, SpriteSwap, Animation }

    [RequireComponent(typeof(CanvasRenderer))]
    public abstract partial class Graphic : EventSystems.UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.StartFade(alpha, duration, ignoreTimeScale, gameObject.activeInHierarchy);
        }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            // The color is set at once whatever the duration, unlike Unity, which tweens the
            // renderer's color over that duration.
            canvasRenderer.SetColor(targetColor);
            if (useAlpha) CrossFadeAlpha(targetColor.a, duration, ignoreTimeScale);
        }

        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetLayoutDirty() { }
    }

    public abstract partial class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public partial class Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public float lineSpacing { get; set; } = 1f;
    }

    public partial class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        /// <summary>
        /// overrideSprite is only another name for sprite here, so setting it replaces sprite; in
        /// Unity it is a separate override that leaves sprite unchanged and falls back to sprite
        /// when null.
        /// </summary>
        public Sprite overrideSprite { get { return sprite; } set { sprite = value; } }
        public Type type { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool preserveAspect { get; set; }
    }

    public partial class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public partial class Selectable : EventSystems.UIBehaviour
    {
        private Graphic _targetGraphic;
        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public Graphic targetGraphic { get { return _targetGraphic ?? GetComponent<Graphic>(); } set { _targetGraphic = value; } }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        /// <summary>
        /// Only the flag counts in this stub; Unity also requires every enclosing CanvasGroup to
        /// allow interaction.
        /// </summary>
        public virtual bool IsInteractable() { return interactable; }
    }

    public partial class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }

        /// <summary>A click as the event system sends it: only an active, interactable button reacts.</summary>
        internal void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }
}
