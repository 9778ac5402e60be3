/*
 * Gives each test its own directory, named with a fresh GUID under the system temp path, and maps
 * relative paths onto it; the assembly attribute below makes the tests in this assembly run one at
 * a time.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.Containers.Tests
{
    // A fresh data folder for one test, holding the given relative folders; removed on Dispose.
    public sealed class TestDataFolder : IDisposable
    {
        public TestDataFolder(params string[] folders)
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "containers-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
            foreach (var folder in folders)
            {
                Directory.CreateDirectory(Resolve(folder));
            }
        }

        public string Path { get; }

        public string Resolve(string relativePath)
        {
            return System.IO.Path.Combine(Path, relativePath.Replace('\\', System.IO.Path.DirectorySeparatorChar));
        }

        public string WriteFile(string relativePath, string content)
        {
            var file = Resolve(relativePath);
            File.WriteAllText(file, content);
            return file;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
