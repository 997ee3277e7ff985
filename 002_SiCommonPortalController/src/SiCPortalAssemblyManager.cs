/*
 * Loads one assembly from folder plus file name and reports the outcome as a state instead of
 * throwing. A successful load stores the assembly in UsedAssembly; a failed one leaves the earlier
 * value there.
 */
using System;
using System.IO;
using System.Reflection;

namespace SiCommonPortalController
{
    /// <summary>
    /// Loads the portal client assembly fileName from folder.
    /// </summary>
    public class SiCPortalAssemblyManager
    {
        public enum LoadAssemblyStates { Ok, ErrorFileNotFound, ErrorUnknown }

        /// <summary>
        /// The full name of the client class in the portal client assembly.
        /// </summary>
        public static string PortalManagerHubName = "Evvovik.PortalClient.PortalManagerHub";

        private readonly string folder;
        private readonly string fileName;

        public Assembly UsedAssembly { get; set; }

        public SiCPortalAssemblyManager(string folder, string fileName)
        {
            this.folder = folder;
            this.fileName = fileName;
        }

        public LoadAssemblyStates LoadAssembly()
        {
            string path = Path.Combine(folder, fileName);
            // A missing file is reported as ErrorFileNotFound without any load attempt, so only
            // real load failures reach the catch.
            if (!File.Exists(path))
            {
                return LoadAssemblyStates.ErrorFileNotFound;
            }
            try
            {
                UsedAssembly = Assembly.LoadFrom(path);
                return LoadAssemblyStates.Ok;
            }
            catch (Exception exception)
            {
                // Any other failure, such as a file that is not a valid assembly, is logged as a
                // warning and mapped to ErrorUnknown.
                SiCPortalLogger.Instance.Warn("Could not load " + path, exception);
                return LoadAssemblyStates.ErrorUnknown;
            }
        }
    }
}
