/*
 * A factory that builds InfrastructureConfigHolder instances for licensing from an installation
 * path resolver. Both shorthand methods forward to the three-argument Create and differ only in
 * the saveChanges flag: Create passes false and CreateModifiable passes true.
 */
using Enterprise.Common.Utilities;

namespace Enterprise.Containers
{
    public static class LicensingInfrastructureConfigHolderFactory
    {
        public static InfrastructureConfigHolder Create(IPathResolver installationPathResolver)
        {
            return Create(installationPathResolver, false);
        }

        public static InfrastructureConfigHolder CreateModifiable(IPathResolver installationPathResolver)
        {
            return Create(installationPathResolver, true);
        }

        /// <summary>
        /// The settings and storage file names and the three module names are fixed here. Only the
        /// initial path and the two resolved file paths depend on the resolver.
        /// </summary>
        public static InfrastructureConfigHolder Create(IPathResolver installationPathResolver, bool saveChanges)
        {
            return new InfrastructureConfigHolder(
                // ReSharper disable once PossibleNullReferenceException
                installationPathResolver.GetInitialPath(),
                installationPathResolver.Resolve("licensing_settings.kvdb"),
                installationPathResolver.Resolve("licensing_storage.kvdb"),
                new[] { "app_core.esm", "instrumental.esm", "licensing.esm" },
                saveChanges);
        }
    }
}
