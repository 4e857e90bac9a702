/*
 * Opens one of two fixed external pages. In the web player it runs a window.open call in the
 * hosting page through Application.ExternalEval, and elsewhere it passes the address to
 * Application.OpenURL.
 */
using UnityEngine;

namespace LanleVan.OrionTrail.UI
{
    /// <summary>
    /// Provides links to various outside places.
    /// </summary>
    public class ExternalLinks
    {
        public const string GREENLIGHT_URL = "https://crowdfunding.example/projects/studio/project";
        public const string BANDCAMP_URL = "https://music.example/composer/sets/soundtrack";

        public static void OpenGreenlight()
        {
            Open(GREENLIGHT_URL);
        }

        public static void OpenBandcamp()
        {
            Open(BANDCAMP_URL);
        }


        private static void Open(string url)
        {
            if (Application.isWebPlayer)
            {
                // The URL is wrapped in double quotes, so it reaches the page's script as a string
                // literal.
                Application.ExternalEval(string.Format("window.open(\"{0}\");", url));
            }
            else
            {
                Application.OpenURL(url);
            }
        }
    }
}
