// Stand-in for the product's interop interfaces library (namespace Enterprise.Common.Interop.Interfaces): a small replacement written for this layer, not the product's code.
namespace Enterprise.Common.Interop.Interfaces
{
    public interface ICrashDumpToProvidedDirectoryCreator
    {
    }

    public interface IInteropLogger
    {
    }
}
