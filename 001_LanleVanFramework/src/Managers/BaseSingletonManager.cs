using System;
using LanleVan.Framework.Extensions;

namespace LanleVan.Framework.Managers
{
    // Provides an abstract implementation of "BaseManager" that specifically defines manager objects that implement the
    // Singleton design pattern.
    public abstract class BaseSingletonManager<T>
        : BaseManager
        where T : BaseSingletonManager<T>
    {
        //
        // [Protected Constructors]
        //

        // Initializes a new instance of the LanleVan.Framework.Managers.BaseSingletonManager<T> class.
        protected BaseSingletonManager()
        {
            // The registered singleton is left alone, so "Initialize" on a second instance sees the
            // duplicate.
        }

        //
        // [Public Methods]
        //

        // Initializes the manager and registers it as the singleton instance. An exception is thrown if a singleton
        // instance already exists.
        public override void Initialize()
        {
            // Checked before base initialization so a duplicate manager fails without running any
            // base setup.
            if (InstanceExists)
                throw new InvalidOperationException("Singleton instance already exists!");

            base.Initialize();
            // Registered only after base initialization succeeds; if it throws, "InstanceExists"
            // stays false.
            BaseSingletonManager<T>.Instance = (T)this;
        }

        //
        // [Public Override Methods]
        //

        // Releases all objects and references associated with the current manager. If the manager is already "Ready",
        // then the manager will become "NotReady".
        public override void Shutdown()
        {
            // Cleared before base shutdown so static callers stop reaching a manager that is being
            // torn down; a manager that is not the registered one leaves it in place.
            if (_instance == (T)this)
                BaseSingletonManager<T>.Instance = default(T);
            base.Shutdown();
        }

        //
        // [Static Public Properties]
        //

        // Determines whether or not the singleton instance has been created.
        public static bool InstanceExists
        {
            get
            {
                // Reads the field directly because the "Instance" getter throws when nothing is
                // registered.
                return (_instance != null);
            }
        }

        // Instance object that defines the entire program lifetime of the current manager. A "GlobalManager" and all
        // associated managers necessary for the program must be present in the scene before using the manager;
        // otherwise, an exception will be thrown.
        public static T Instance
        {
            get
            {
                if (_instance == null)
                    throw new InvalidOperationException("Register the singleton manager with \"GlobalManager\" before using it.");

                return _instance;
            }
            
            // The derived manager will call this to set the singleton instance and handle all specific cases and behaviours relating
            // to a specific manager and the project.
            protected set
            {
                _instance = value;
            }
        }

        //
        // [Static Public Methods]
        //

        // Returns the objective status of the current manager. This method is mostly used by external tools
        // and managers that poll for information about the manager's status, such as the "GlobalManager".
        public static ManagerStatus CheckStatus()
        {
            // Ready wins over an error flag; an instance that is neither ready nor in error
            // reports "NotReady".
            if(InstanceExists)
            {
                if (Instance.IsReady)
                    return ManagerStatus.Ready;
                else if (Instance.ErrorDetected)
                    return ManagerStatus.Failure;
            }
            
            return ManagerStatus.NotReady;
        }

        // Returns the text descriptor of the encountered error.
        public static string GetErrorDescription()
        {
            if (!InstanceExists)
                return "Singleton object does not exist yet!";
            else
                return Instance.ErrorDescription;
        }

        //
        // [Static Private Members]
        //

        // The shared instance of the current singleton manager object.
        private static T _instance = null;
    }
}
