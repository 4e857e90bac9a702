/*
 * Config asset holding a global MessageTypes value plus per-class entries that pair a class name
 * with a MessageTypes value.
 */
using System;
using LanleVan.Framework.Log;
using UnityEngine;

namespace LanleVan.Framework.Configuration
{
    public class NotifySettings : ConfigSettings
    {
        public MessageTypes GlobalOverride;

        public NotifyOverrideData[] ClassSpecificOverrides;
    }

    [Serializable]
    public class NotifyOverrideData
    {
        public string ClassName;
        public MessageTypes MessageType;
    }
}
