// Stand-in for SharePoint's utilities (Microsoft.SharePoint.Utilities): only what the stand-in needs.
using System;
using System.IO;

namespace Microsoft.SharePoint.Utilities
{
    public sealed class SPUtility
    {
        /// <summary>
        /// A folder of the deployed SharePoint files, such as TEMPLATE: here the build copies them
        /// beside the assemblies.
        /// </summary>
        public static string GetGenericSetupPath(string subDirectory)
        {
            string assembly = new Uri(typeof(SPUtility).Assembly.CodeBase).LocalPath;
            return Path.Combine(Path.GetDirectoryName(assembly), subDirectory);
        }
    }
}
