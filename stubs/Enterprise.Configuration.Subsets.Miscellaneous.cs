// Stand-in for the product's miscellaneous settings subsets (namespace Enterprise.Configuration.Subsets.Miscellaneous): a small replacement written for this layer, not the product's code.
namespace Enterprise.Configuration.Subsets.Miscellaneous
{
    public interface IDebuggingSettings
    {
        bool CreateCrashDumpOnUnhandledExceptions { get; }

        bool IsSafeScanModeEnabled { get; }
    }
}
