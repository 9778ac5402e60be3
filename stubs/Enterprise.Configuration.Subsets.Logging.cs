// Stand-in for the product's logging settings subsets (namespace Enterprise.Configuration.Subsets.Logging): a small replacement written for this layer, not the product's code.
using System.Collections.Generic;

namespace Enterprise.Configuration.Subsets.Logging
{
    public interface ILoggerFolderSettingsSubset
    {
        string LogsFolderPath { get; }
    }

    public interface ILoggerSettingsSubset2
    {
        ICollection<string> MaximumLoggingEnabledComponents { get; }
    }
}
