// Stand-in for the product's Win32 interop library (namespace Enterprise.Common.Interop): a small replacement written for this layer, not the product's code.
namespace Enterprise.Common.Interop
{
    public static class Win32Imports
    {
        public static string DllDirectory { get; private set; }

        public static void SetDllDirectorySafe(string path)
        {
            DllDirectory = path;
        }
    }
}
