/*
 * Wires licensing status consumers around one caching status provider. That provider is registered
 * first but depends on LicensingStatusManager, so it relies on the manager delegate being assigned
 * before anything invokes it. LicensingStatusProvider and LicensingStatusRefresher both return
 * that same caching object under two interfaces. The key data provider reads the status provider
 * through the public property, and a data-storage auto-refresher is handed to the eager
 * initializer.
 */
using System;
using System.Collections.Generic;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.LiteContainer.EagerInitialization;
using Enterprise.Common.Licensing;
using Enterprise.Common.Logging;
using Enterprise.Common.Services;
using Enterprise.Common.Threading;
using Enterprise.Configuration;
using Enterprise.Configuration.UpdateNotifications;
using Enterprise.Licensing;
using Enterprise.Licensing.LicensingStatus;

namespace Enterprise.Containers.Licensing
{
    public class LicensingConsumptionContainer : LiteContainerBase, ILicensingConsumptionContainer
    {
        public LicensingConsumptionContainer(ILiteContainerContentManager container,
                                             Func<ILicensingProvider> nonCachingLicensingProvider,
                                             Func<IDelayedJobExecuter> delayedJobExecuter,
                                             Func<IAfterSubsetUpdatedEventSource> subsetUpdatedEventSource,
                                             IEnumerable<Type> licensingDependentSubsetTypes,
                                             Func<IConfigurationLoader> configurationLoader,
                                             Func<IComponentLogger<LicensingEventType>> licensingReactiveLogger,
                                             Func<IJobExecuter> jobExecuter,
                                             IEagerObjectsInitializer eagerInitializer) : base(container)
        {
            // The factory calls CreateCachingLicensingStatusProvider, which reads
            // LicensingStatusManager; that property is assigned below, so invoking this delegate
            // before the constructor reaches that line would call a null delegate.
            var licensingStatusProviderWithCaching = RegisterSingleton(() => CreateCachingLicensingStatusProvider(
                nonCachingLicensingProvider.Invoke(), 
                subsetUpdatedEventSource.Invoke(), 
                licensingDependentSubsetTypes, 
                delayedJobExecuter.Invoke(), 
                configurationLoader.Invoke(),
                licensingReactiveLogger.Invoke(),
                jobExecuter.Invoke()));
            // A lambda is assigned rather than the registered delegate itself, so replacing
            // LicensingStatusProvider through its setter does not change LicensingStatusRefresher.
            LicensingStatusProvider = () => licensingStatusProviderWithCaching();
            LicensingStatusRefresher = () => licensingStatusProviderWithCaching();
            LicensingStatusManager = RegisterSingleton(CreateLicensingStatusManager);
            // Reads LicensingStatusProvider when the factory runs, so it picks up a replacement
            // assigned through the setter before then.
            LicensingKeyDataProvider = RegisterSingleton<ILicensingKeyDataProvider>(() => new LicensingKeyDataProvider(LicensingStatusProvider()));
            // Refreshes from the non-caching provider on an hour period, matching the hour-long
            // caching period set below.
            var licensingDataStorageAutoRefresher = RegisterSingleton(() => new LicensingDataStorageAutoRefresher(
                nonCachingLicensingProvider.Invoke(), delayedJobExecuter.Invoke(), licensingReactiveLogger.Invoke(), TimeSpan.FromHours(1)));
            // Passed to the eager initializer, so the refresher is created without waiting for a
            // consumer to ask for it.
            eagerInitializer.Add(() => licensingDataStorageAutoRefresher());
        }

        public Func<ILicensingStatusProvider> LicensingStatusProvider { get; set; }
        public Func<ILicensingStatusRefresher> LicensingStatusRefresher { get; }
        public Func<LicensingStatusChangedEventManager> LicensingStatusManager { get; }
        public Func<ILicensingKeyDataProvider> LicensingKeyDataProvider { get; }

        /// <summary>
        /// Empty by default; a subclass can configure the manager here before it is handed to the
        /// caching provider.
        /// </summary>
        protected virtual void PrepareLicensingStatusManager(LicensingStatusChangedEventManager manager){}

        private LicensingStatusProviderWithCaching CreateCachingLicensingStatusProvider(
            ILicensingStatusProvider licensingStatusProvider, 
            IAfterSubsetUpdatedEventSource subsetUpdatedEventSource,
            IEnumerable<Type> licensingDependentSubsetTypes, 
            IDelayedJobExecuter delayedJobExecuter, 
            IConfigurationLoader configurationLoader, 
            IComponentLogger<LicensingEventType> logger,
            IJobExecuter jobExecuter)
        {
            // cachingPeriod is one hour; the caching provider also receives the subset update
            // source and the licensing-dependent subset types.
            return new LicensingStatusProviderWithCaching(
                licensingStatusProvider,
                LicensingStatusManager(),
                subsetUpdatedEventSource,
                licensingDependentSubsetTypes,
                delayedJobExecuter,
                logger,
                configurationLoader,
                cachingPeriod: TimeSpan.FromHours(1),
                jobExecuter: jobExecuter);
        }

        private LicensingStatusChangedEventManager CreateLicensingStatusManager()
        {
            var licensingStatusChangingEventManager = new LicensingStatusChangedEventManager();
            PrepareLicensingStatusManager(licensingStatusChangingEventManager);
            return licensingStatusChangingEventManager;
        }
    }
}
