/*
 * Decides whether an assembly is a debug build by scanning its own custom attributes, with
 * IsDebugBuild running two per-attribute tests on each one. GetBuildTypeName turns that answer
 * into "debug" or "release", and the parameterless overloads check the assembly that holds this
 * class.
 */
using System;
using System.Reflection;

namespace LanleVan.Framework.Editor
{
    public class AssemblyAttributes
    {
        public static bool IsDebugBuild()
        {
            // GetExecutingAssembly gives the assembly containing this code, not the caller's.
            return IsDebugBuild(Assembly.GetExecutingAssembly());
        }

        public static bool IsDebugBuild(Assembly assembly)
        {
            if (assembly == null) throw new NullReferenceException("The specified assembly must not be an NULL value!");

            // Passing false leaves out inherited attributes; the first attribute that passes
            // either test ends the scan with true, and an assembly with neither kind yields false.
            object[] customAttributes = assembly.GetCustomAttributes(false);
            for (int i = 0; i < customAttributes.Length; i++)
            {
                var attribute = customAttributes[i];
                bool attribFound = TryAssemblyConfigAttr(attribute);
                bool debugFound = TryDebuggableAttr(attribute);

                if (attribFound || debugFound)
                {
                    return true;
                }
            }

            return false;
        }

        private static bool TryAssemblyConfigAttr(object attribute)
        {
            AssemblyConfigurationAttribute attrib = attribute as AssemblyConfigurationAttribute;
            if (attrib != null)
            {
                // Any substring counts, so a configuration such as "ReleaseWithDebug" also
                // matches; a null or empty configuration gives false.
                string config = attrib.Configuration;
                // The match ignores case, so "Debug" counts too.
                return !String.IsNullOrEmpty(config) ? config.IndexOf("debug", StringComparison.OrdinalIgnoreCase) >= 0 : false;
            }

            return false;
        }

        private static bool TryDebuggableAttr(object attribute)
        {
            System.Diagnostics.DebuggableAttribute attrib = attribute as System.Diagnostics.DebuggableAttribute;
            if (attrib != null)
            {
                // Only the JIT tracking flag is read; the other DebuggableAttribute settings do
                // not change the result.
                return attrib.IsJITTrackingEnabled;
            }

            return false;
        }

        public static string GetBuildTypeName()
        {
            return GetBuildTypeName(Assembly.GetExecutingAssembly());
        }

        public static string GetAssemblyName()
        {
            return String.Format("Assembly Name: {0}", Assembly.GetExecutingAssembly().FullName);
        }

        public static string GetBuildTypeName(Assembly assembly)
        {
            if (IsDebugBuild(assembly)) return "debug";
            else return "release";
        }
    }
}
