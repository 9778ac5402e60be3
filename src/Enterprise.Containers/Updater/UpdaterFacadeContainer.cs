/*
 * Registers client-side adapters for the out-of-process update and bases information services.
 * Each adapter is bound to its own service pool, the facade's service controller, the support
 * information logger and an overridable timeout. The class derives from no container base and
 * calls RegisterSingleton on the content manager directly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Enterprise.Common.LiteContainer;
using Enterprise.UpdaterFacade;
using Enterprise.UpdaterFacade.UpdaterServices;
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;

namespace Enterprise.Containers.Updater
{
    public class UpdaterFacadeContainer
    {
        /// <summary>
        /// Overridable bases-information timeout; unlike UpdateTimeout it has no public setter.
        /// </summary>
        private readonly Func<TimeSpan> _basesInformationTimeout;

        public UpdaterFacadeContainer(ILiteContainerContentManager container,
                                      CommonOutprocServiceFacadeContainer outprocServiceFacadeContainer,
                                      Func<Enterprise.Common.Logging.ISupportInformationLogger>
                                          supportInformationLogger)
        {
            // UpdateTimeout() is called only when this factory runs; the timeouts are assigned
            // further down, so neither service may be resolved inside this constructor.
            UpdaterService = container.RegisterSingleton(
                () => new UpdateServiceAdapterForPool(
                          outprocServiceFacadeContainer.GetServicePool<IUpdateService>(false),
                          outprocServiceFacadeContainer.ServiceOutprocControllerWithState(),
                          supportInformationLogger(),
                          UpdateTimeout()));
            BasesInformationService = container.RegisterSingleton(
                () => new BasesInformationServiceAdapterForPool<IBasesInformationService>(
                          outprocServiceFacadeContainer.GetServicePool<IBasesInformationService>(false),
                          outprocServiceFacadeContainer.ServiceOutprocControllerWithState(),
                          supportInformationLogger(),
                          _basesInformationTimeout()));

            // Defaults are nine hours for updates and one hour for bases information; each
            // registration reads its own accessor back.
            UpdateTimeout = container.RegisterOverridableSingleton(() => UpdateTimeout, () => TimeSpan.FromHours(9));
            _basesInformationTimeout = container.RegisterOverridableSingleton(() => _basesInformationTimeout, () => TimeSpan.FromHours(1));
        }

        public Func<IUpdateService> UpdaterService { get; private set; }

        public Func<IBasesInformationService> BasesInformationService { get; private set; }

        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", MessageId = "Enterprise.Containers.Updater.UpdaterFacadeContainer.set_UpdateTimeout(System.Func`1<System.TimeSpan>)", Justification = "Are be readable CHANGE_ME ...")]
        public Func<TimeSpan> UpdateTimeout { private get; set; }
    }
}
