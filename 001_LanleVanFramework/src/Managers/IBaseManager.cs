/*
 * Contract for framework managers: initialize, shutdown and level load or unload hooks, plus
 * readiness, error state and object name. ManagerStatus lists NotReady, Ready and Failure.
 */
using System;
using UnityEngine;
using LanleVan.Framework.Log;

namespace LanleVan.Framework.Managers
{
    public interface IBaseManager
    {
        void Initialize();

        void Shutdown();

        void OnLevelUnloadComplete();

        void OnLevelLoadComplete();

        bool IsReady { get; }

        bool ErrorDetected { get; }

        string ErrorDescription { get; }

        String ObjectName { get; }
    }

    public enum ManagerStatus : byte
    {
        NotReady = 0,
        Ready,
        Failure
    }
}
