/*
 * Returns the folder containing the executing assembly, turning its CodeBase URI into a local path
 * with escapes such as %20 decoded.
 */
using System;
using System.Reflection;

namespace Analysis
{
    public static class AppPaths
    {
        public static string GetAppDirectory()
        {
            var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            var decodeUriString = Uri.UnescapeDataString(uriBuilder.Path);
            return System.IO.Path.GetDirectoryName(decodeUriString);
        }


    }
}
