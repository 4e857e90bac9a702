/*
 * Loads configuration assets from Resources and serves them by exact type. The Config singleton is
 * built on first access to Instance, which loads the defaults path and then the overrides path
 * into one dictionary keyed by type. Get looks up typeof(T), so an asset is found only under its
 * exact runtime type, not a base type. A missing type gives null.
 */
using System.Collections.Generic;
using LanleVan.Framework.Log;
using UnityEngine;

namespace LanleVan.Framework.Configuration
{
    public abstract class ConfigSettings
        : ScriptableObject
    {
    }

    public class Config
    {
        private static Notify Log = Notify.GetInstance(typeof(Config));

        public static readonly string defaultsPath = "Config/Defaults";
        public static readonly string overridesPath = "Config/Overrides";

        /// <summary>
        /// Static, yet filled by the instance's Initalize on first Instance access.
        /// </summary>
        private static Dictionary<System.Type, ConfigSettings> _settings;

        private static Config _instance;
        public static Config Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Config();
                    _instance.Initalize();
                }

                return _instance;
            }
        }

        private void Initalize()
        {
            _settings = new Dictionary<System.Type, ConfigSettings>();
            // Order matters: defaults load first so overrides can replace them.
            LoadSettings(defaultsPath, false);
            LoadSettings(overridesPath, true);
        }


        private void LoadSettings(string path, bool allowOverrides)
        {
            Object[] assets = Resources.LoadAll(path);

            for (int i = 0; i < assets.Length; i++)
            {
                System.Type type = assets[i].GetType();
                ConfigSettings asset = assets[i] as ConfigSettings;

                // Example: two FooSettings in Defaults keep the one LoadAll returns first and warn
                // about the other. A FooSettings in Overrides then replaces it, even if Defaults
                // had none. Objects that are not ConfigSettings in either folder get the removal
                // warning.
                if (asset != null && (!_settings.ContainsKey(type) || allowOverrides))
                {
                    if(allowOverrides)
                        Log.Info("Overriding the \"" + assets[i].GetType().ToString() + "\" settings file.");

                    _settings[type] = (ConfigSettings)assets[i];
                }
                else if (_settings.ContainsKey(type))
                    Log.Warning("Config already has a settings object for type:" + type);
                else
                    Log.Warning("Config can't store an object of type \"" + assets[i].GetType().ToString() + "\". Please remove \"" + assets[i].name + "\" from the config folder.");
            }
        }

        private T GetInternal<T>() where T : ConfigSettings
        {
            // Absent types return null rather than throwing.
            if (!_settings.ContainsKey(typeof(T)))
                return null;
            else
            {
                return _settings[typeof(T)] as T;
            }
        }

        public static T Get<T>() where T : ConfigSettings
        {
            return Instance.GetInternal<T>();
        }

    }
}
