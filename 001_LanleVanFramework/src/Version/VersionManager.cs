using System;
using System.Reflection;

namespace LanleVan.Framework.Version {
    /// <summary>
    /// Lightweight version manager to track the current and
    /// supported versions of an assembly. This object may need to be
    /// instantiated in different assemblies in order to track proper
    /// per-assembly version information. This version manager uses
    /// scope-based extraction of assembly version information through
    /// the :class:`GameVersionAttribute` to assist with effectively
    /// managing multiple assimilated codebases that may upgrade over
    /// different release cycles and time-lines.
    /// 
    /// By default, this version manager tracks the current assembly
    /// that instantiated it.
    /// </summary>
    public class VersionManager {

        #region Members of VersionManager
	
		String assemblyName;
        String versionLabel;

        #endregion

        #region Constructors for VersionManager

        /// <summary>
        /// Create a new :class:`VersionManager` for manipulating software
        /// version information in the current assembly. Internally, this
        /// function stores the current assembly `AssemblyName`, and it uses
        /// this in order to extract version number information from the
        /// current assembly.
        /// </summary>
        public VersionManager() {
            // This must run inside the constructor. GetCallingAssembly returns the assembly that
            // called the constructor, so a manager created in a plug-in reports that plug-in's
            // version. Inlining could also change which assembly is reported.
            Assembly ownAssembly = Assembly.GetCallingAssembly();
            AssemblyName     = ownAssembly.FullName;
            VersionLabel     = GetClientVersionFromAssembly(ownAssembly);
        }

        /// <summary>
        /// This path leaves AssemblyName null.
        /// </summary>
        public VersionManager(string versionLabel) {
            VersionLabel = versionLabel;
        }

		#endregion
		
        #region Accessors and Mutators for VersionManager

        public String AssemblyName { get { return this.assemblyName; } set { this.assemblyName = value; } }
        public String VersionLabel { get { return this.versionLabel; } private set { this.versionLabel = value; } }

        #endregion

		#region Methods for VersionManager
        /// <returns>Return a string representation of the current assembly version as reported by the version manager</returns>
        public override String ToString() {
            return VersionLabel;
        }

        private string GetClientVersionFromAssembly(Assembly assembly) {
            // A missing attribute yields a readable placeholder string instead of null, so
            // ToString never returns null through this path.
            Attribute attrib = Attribute.GetCustomAttribute(assembly, typeof(GameVersionAttribute));
            if (attrib != null) return ((GameVersionAttribute)attrib).Version;
            return "No 'GameVersionAttribute' found in this assembly!";
        }

        #endregion 

    }

}
