/*
 * Loads the content test server asset from Resources and builds HTTP URIs on that server.
 * Initialize must return true before either URL method is used, since both read the settings
 * without checking them. IsLoaded reports whether loading succeeded.
 */
using System;
using UnityEngine;

namespace LanleVan.Framework.ContentTester
{
    public static class ContentTestSettingsManager
    {
        private static ContentTestServerSettings _settings;

        public static bool Initialize()
        {
            // Resources.Load gives null when the asset is absent, so the cast passes and
            // Initialize returns false.
            _settings = (ContentTestServerSettings)Resources.Load("ContentTestServerSettings", typeof(ContentTestServerSettings));

            if (_settings != null)
            {
                Debug.LogWarning("Content Test Harness Build");
                Debug.LogWarning(string.Format("Content Test Harness Server Address: http://{0}:{1}", _settings.IPAddess, _settings.Port));

                return true;
            }

            return false;
        }

        public static bool IsLoaded
        {
            get
            {
                return _settings != null;
            }
        }

        /// <summary>
        /// Creates the base URL.
        /// </summary>
        /// <returns>The base URL.</returns>
        /// <param name="resourceName">Resource name.</param>
        public static Uri CreateBaseURL(string resourceName)
        {
            // Example: resourceName "ui" gives path /assets/ui, while CreateAssetBundleURL("ui")
            // gives /assets/ui.unity3d on the same host and port.
            UriBuilder uriBuilder = new UriBuilder(
                "http",
                _settings.IPAddess,
                _settings.Port,
                string.Format("/assets/{0}", resourceName));

            return uriBuilder.Uri;
        }

        public static Uri CreateAssetBundleURL(string assetName)
        {
            UriBuilder uriBuilder = new UriBuilder(
                "http",
                _settings.IPAddess,
                _settings.Port,
                string.Format("/assets/{0}.unity3d", assetName));
            return uriBuilder.Uri;
        }
    }
}
