/*
 * Exposes factory accessors for the shared out-of-process services: data and installation path
 * resolvers, the subset update notifier and the configuration manager, on top of logging.
 */
using System;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Utilities;
using Enterprise.Configuration;
using Enterprise.Configuration.UpdateNotifications;

namespace Enterprise.Containers
{
    public interface ICommonOutprocContainer : ILoggingLiteContainer
    {
        Func<IPathResolver> DataPathResolver { get; }

        Func<IPathResolver> InstallationPathResolver { get; }

        Func<SubsetUpdatingNotifier> SubsetUpdatingNotifier { get; }

        Func<IConfigurationManager> ConfigurationManager { get; }
    }
}
