using UnityEngine;
using System.Collections;

namespace LanleVan.Framework.Utility {

    /// <summary>
    /// Simple screen fader utility class. Instantiate this class on a gameObject, or simply
    /// use the automatic Instance singleton to create a gameObject the first time it is referenced.
    /// Example usage:
    ///	
    /// StartCoroutine(ScreenFader.Instance.FadeOut(.8f));
    /// // Wait a while until the image fades in
    /// yield return new WaitForSeconds(1);
    /// StartCoroutine(ScreenFader.Instance.FadeIn(.4f));
    /// </summary>
    public class ScreenFader : MonoBehaviour {

        /// <summary>
        /// Starts black and fully transparent. Its alpha is overwritten with the current opacity
        /// each time it is drawn, so only the RGB channels matter here.
        /// </summary>
        private Color drawColor = Color.black;
        public float opacity = 0;
        private Color targetColor;
        private Color startColor;
        private Texture2D fadeTexture;
        private GUIStyle fadeStyle = new GUIStyle();

        private static ScreenFader instance = null;
        private bool isCoroutineActive = false;

        /// <summary>
        /// A static property to provide a convenient Singleton object. Returns the existing
        /// instance or creates a new one if one does not exist. Thus this can be referenced
        /// even if an instance has not yet been created.
        /// </summary>
        public static ScreenFader Instance {
            get {
                // If there is no instance already created, create one
                if (instance == null) {
                    // Create a new game object and attach the fader to it
                    GameObject faderObject = new GameObject("ScreenFader");
                    // The fader is created lazily on first access. Any ScreenFader added to a
                    // scene by hand does not set this field, so such an instance is never returned
                    // here.
                    instance = faderObject.AddComponent<ScreenFader>();
                }
                return instance;
            }
        }

        public bool IsCoroutineActive {
            get { return this.isCoroutineActive; }
            private set { this.isCoroutineActive = value; }
        }

        /// <summary>
        /// Convenience method for linear fading of the screen from an opacity of 0
        /// to an opacity of 1 over a specified duration.
        /// </summary>
        /// <param name="duration">Duration of the fading in seconds</param>
        public IEnumerator FadeOut(float duration) {
            // This waits on the inner FadeTo coroutine, so a caller yielding on FadeOut resumes
            // only once full opacity is reached.
            yield return StartCoroutine(FadeTo(1, duration));
        }

        /// <summary>
        /// Conevenience method for linear fading out of the screen from an opacity of 1
        /// to an opacity of 0 over a specified duration.
        /// </summary>
        /// <param name="duration">Duration of the fading in seconds</param>
        public IEnumerator FadeIn(float duration) {
            yield return StartCoroutine(FadeTo(0, duration));
        }

        /// <summary>
        /// Set the opacity immediately to a given target opacity.
        /// </summary>
        /// <param name="target">Target opacity value in [0, 1].</param>
        public void SetOpacity(float target) {
            opacity = target;
        }

        /// <summary>
        /// Set the current and target color of the screen
        /// </summary>
        /// <param name="c">Color to set screen to.</param>
        public void SetCurrentColor(Color c) {
            // Start and target are both set to c, so a later fade keeps this colour throughout
            // instead of blending from the previous draw colour.
            targetColor = c;
            startColor = targetColor;
            drawColor = c;
        }

        /// <summary>
        /// Set the current color of the screen fader to the specified value in
        /// reaching the target opacity
        /// </summary>
        /// <param name="c">Color to set during the fade process.</param>
        public void SetTargetColor(Color c) {
            targetColor = c;
            // The blend starts from the colour currently on screen, so changing the target in the
            // middle of a fade does not jump.
            startColor = drawColor;
        }

        /// <summary>
        /// Generic coroutine that can be started and used to fade the screen from its current opacity value
        /// to a target value over a given duration in seconds. Note that the coroutine will continue
        /// until completed on its own, but it can also be interrupted and restarted for a variety of
        /// effects. This will cause multiple warnings to be printed in the console, but can be ignored
        /// in most cases.
        /// </summary>
        /// <param name="targetOpacity">Target opacity value in [0, 1].</param>
        /// <param name="duration">Time to reach target value in seconds.</param>
        public IEnumerator FadeTo(float targetOpacity, float duration) {
            // Overlapping fades are allowed and only warned about. Both coroutines write opacity
            // every frame, and whichever finishes last clears IsCoroutineActive even if the other
            // is still running.
            if (IsCoroutineActive) {
                Debug.LogWarning("ScreenFader.FadeTo: A Fade Coroutine is already active.");
            }
            IsCoroutineActive = true;
            targetOpacity = Mathf.Clamp01(targetOpacity);
            float startOpacity = this.opacity;
            // Real time is used rather than Time.time, so fades still progress while
            // Time.timeScale is 0, for example during a pause. As a worked example, with duration
            // 0.8 and 0.2 s elapsed, r = 0.25 and a fade from 0 to 1 gives opacity 0.25.
            float startTime = Time.realtimeSinceStartup;
            // With a zero or negative duration the loop never runs and the opacity snaps straight
            // to the target.
            while (Time.realtimeSinceStartup - startTime < duration) {
                float r = (Time.realtimeSinceStartup - startTime) / duration;
                this.opacity = Mathf.Lerp(startOpacity, targetOpacity, r);
                drawColor.r = Mathf.Lerp(startColor.r, targetColor.r, r);
                drawColor.g = Mathf.Lerp(startColor.g, targetColor.g, r);
                drawColor.b = Mathf.Lerp(startColor.b, targetColor.b, r);
                drawColor.a = this.opacity;
                yield return null;
            }
            this.opacity = targetOpacity;
            drawColor = targetColor;
            // A zero-duration fade still yields one frame, so callers that yield on it do not
            // continue within the same frame.
            if (duration == 0f) {
                yield return null;
            }
            IsCoroutineActive = false;
        }

        /// <summary>
        /// Implicit Awake method to initialize the fader.
        /// </summary>
        private void Awake() {
            // Create 1x1 white texture for drawing
            // NOTE: we could also strech an existing texture, but this works universally and avoids needing to
            // import a new texture into the project.
            fadeTexture = new Texture2D(1, 1);
            // The texture is white so that GUI.color alone decides the drawn tint and alpha.
            fadeTexture.SetPixel(0, 0, Color.white);
            fadeTexture.Apply();
            
            // Implicitly link the texture to our GUI style
            fadeStyle.normal.background = fadeTexture;
        }

        /// <summary>
        /// OnGUI implicit callback to handle the drawing of the screen (using the fadeTexture and drawColor).
        /// </summary>
        private void OnGUI() {
            // Only draw if needed
            if (opacity > 0f) {
                // Draw rectangle and fill
                Rect screenRect = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
                drawColor.a = opacity;
                GUI.color = drawColor;
                // A lower depth draws on top, which places the overlay above other OnGUI content.
                GUI.depth = -1000;
                GUI.DrawTexture(screenRect, fadeTexture);
            }
        }
    }

}
