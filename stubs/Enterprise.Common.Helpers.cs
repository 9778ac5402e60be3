// Stand-in for the product's helpers library (namespace Enterprise.Common.Helpers): a small replacement written for this layer, not the product's code.
using System;
using System.IO;
using System.Reflection;

namespace Enterprise.Common.Helpers
{
    public static class AssemblyHelper
    {
        public static string GetProductVersion()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString();
        }
    }

    public static class PathHelper
    {
        public static string GetExecutingAssemblyDirectoryFullPath()
        {
            return Path.GetFullPath(AppContext.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        public static void EnsureDirectoryExists(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
