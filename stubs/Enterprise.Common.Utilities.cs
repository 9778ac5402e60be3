// Stand-in for the product's utilities library (namespace Enterprise.Common.Utilities): a small replacement written for this layer, not the product's code.
using System;
using System.Globalization;
using System.IO;
using Enterprise.Common.Helpers;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;

namespace Enterprise.Common.Utilities
{
    public interface IPathResolver
    {
        string Resolve(string relativePath);
    }

    public class PathResolver : IPathResolver
    {
        private readonly string _rootPath;

        public PathResolver(string rootPath)
        {
            _rootPath = rootPath;
        }

        public string Resolve(string relativePath)
        {
            return Path.Combine(_rootPath, (relativePath ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar));
        }
    }

    public static class PathResolverExtension
    {
        public static string GetInitialPath(this IPathResolver resolver)
        {
            return resolver.Resolve(string.Empty);
        }
    }

    public static class StringExtensions
    {
        public static bool IsNotBlank(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }
    }

    public static class SpecialBehaviourFileExistsChecker
    {
        public static TimeSpan GetTimeSpanOrDefault(string enablerFileName, TimeSpan defaultValue)
        {
            string enablerFilePath = Path.Combine(PathHelper.GetExecutingAssemblyDirectoryFullPath(), enablerFileName);
            if (File.Exists(enablerFilePath) && TimeSpan.TryParse(File.ReadAllText(enablerFilePath).Trim(), CultureInfo.InvariantCulture, out TimeSpan value))
            {
                return value;
            }
            return defaultValue;
        }
    }

    public class TempFoldersManager
    {
        public TempFoldersManager(string basePath, IComponentLogger logger, IDelayedJobExecuter delayedJobExecuter)
        {
            Directory.CreateDirectory(basePath);
            TempFolderPath = basePath;
        }

        public string TempFolderPath { get; }
    }

    public class TemporaryDirectory : IDisposable
    {
        public TemporaryDirectory(string parentPath)
        {
            Path = System.IO.Path.Combine(parentPath, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public void Dispose()
        {
            if (Directory.Exists(Path))
            {
                Directory.Delete(Path, true);
            }
        }
    }
}
