// Stand-in for the product's object store library (namespace Enterprise.ObjectStore): a small replacement written for this layer, not the product's code.
using System.IO;

namespace Enterprise.ObjectStore
{
    public interface IObjectStore
    {
    }

    public class FileSystemObjectStore : IObjectStore
    {
        public FileSystemObjectStore(string folder)
        {
            Directory.CreateDirectory(folder);
        }
    }
}
