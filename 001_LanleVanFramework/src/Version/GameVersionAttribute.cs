using System;
using System.Reflection;

namespace LanleVan.Framework.Version {

    /// <summary>
    /// Simple attribute assigned to assemblies for reference during matching assembly load.
    /// This allows per-assembly tracking of software versions to support more easily
    /// developing assemblies that are plug-in based and unlikely to change together in a
    /// lock-step fashion.
    /// </summary>
    public class GameVersionAttribute : Attribute {

        #region Members of GameVersionAttribute

        // Assembly versioning string such as "0.7.5".
        string version;

        #endregion

        #region Constructors for GameVersionAttribute

        /// <summary>
        /// Instantiate a new assembly attribute for versioning
        /// </summary>
        /// <param name="version">Version label associated with this assembly</param>
        public GameVersionAttribute(string version) {
            // The label is stored as given and is never parsed or checked.
            this.Version = version;
        }

        #endregion

        #region Accessors and Mutators for GameVersionAttribute

        public string Version { get { return this.version; } private set { this.version = value; } }

        #endregion

    }

}
