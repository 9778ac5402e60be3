// Stand-in for the product's update settings subsets (namespace Enterprise.Configuration.Subsets.Updates): a small replacement written for this layer, not the product's code.
using System;

namespace Enterprise.Configuration.Subsets.Updates
{
    public interface IInstallationIdentitySubset
    {
        Guid InstallationIdentifier { get; }
    }
}
