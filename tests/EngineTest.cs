using System;
using LanleVan.Framework.Managers;
using UnityEngine;

namespace LanleVan.Tests
{
    /// <summary>
    /// Base for tests that use the engine stand-in: each test starts and ends with no objects,
    /// no registered managers and no message listeners.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest() { Clean(); }

        public void Dispose() { Clean(); }

        private static void Clean()
        {
            GlobalManager.ShutdownAll();
            LanleVan.Framework.Messenger.Messenger.IgnoreAll();
            StandIn.Reset();
        }
    }
}
