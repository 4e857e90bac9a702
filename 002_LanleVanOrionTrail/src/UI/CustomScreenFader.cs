/*
 * Fades a full-screen Image by cross-fading its alpha, with a coroutine that checks each frame and
 * then sets the object's active state and runs a callback. FadeOut goes from transparent to opaque
 * and stays active, while FadeIn goes to transparent and deactivates. The derived fader makes the
 * image black and transparent, exposes itself as the static Instance and starts hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LanleVan.OrionTrail.UI
{
    public class LazyFader : MonoBehaviour
    {
        protected Image emptyImage;

        public void Awake()
        {
            emptyImage = GetComponent<Image>();
        }


        public void FadeOut(float duration, System.Action callback)
        {
            emptyImage.canvasRenderer.SetAlpha(0.0f);
            gameObject.SetActive(true);
            // A new fade replaces one still running, whose wait could otherwise never end.
            StopAllCoroutines();
            StartCoroutine(Fade(1.0f, duration, callback, true));
        }

        public void FadeIn(float duration, System.Action callback)
        {
            StopAllCoroutines();
            StartCoroutine(Fade(0.0f, duration, callback, false));   
        }

        public void FadeIn(float duration)
        {
            // Fade invokes the callback without a null check, so this overload passes an empty
            // action.
            FadeIn(duration, () => { });
        }

        /// <summary>
        /// Unity runs a coroutine up to its first yield inside StartCoroutine. If the alpha already
        /// equals the target, the active state and the callback therefore change before FadeIn or
        /// FadeOut returns.
        /// </summary>
        IEnumerator Fade(float toAlpha, float duration, System.Action callback, bool activeOnFinish)
        {
            emptyImage.CrossFadeAlpha(toAlpha, duration, false);
            // The loop ends when the alpha reaches the target, within float rounding, one check per
            // frame.
            while( !Mathf.Approximately(emptyImage.canvasRenderer.GetAlpha(), toAlpha))
            {
                yield return 0;
            }

            gameObject.SetActive(activeOnFinish);
            callback.Invoke();
        }
    }

    public class CustomScreenFader : LazyFader
    {
        private static CustomScreenFader _instance;
        public static CustomScreenFader Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public new void Awake()
        {
            base.Awake();
            emptyImage.canvasRenderer.SetAlpha(0.0f);
            emptyImage.color = new Color(0, 0, 0, 1);

            Instance = this;
        }

        public void Start()
        {
            gameObject.SetActive(false);
        }
    }
}
