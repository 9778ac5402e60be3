/*
 * Registers the KSN timeout and a pooled ZufLight statistics sender on top of the out-of-process
 * service facade. The sender factory reads the timeout through the KsnOperationTimeout delegate,
 * so it uses whatever that property returns when the sender is built.
 */
using System;
using Enterprise.Common.Ksn;
using Enterprise.Common.LiteContainer;
using Enterprise.Common.Logging;
using Enterprise.Common.Services;
using Enterprise.Eka.Interfaces.ZufLight;

namespace Enterprise.Containers.Ksn
{
    public class KsnFacadeContainer : LiteContainerBase
    {
        public KsnFacadeContainer(ILiteContainerContentManager container, CommonOutprocServiceFacadeContainer outprocServiceFacadeContainer,
                                  Func<ISupportInformationLogger> supportInformationLogger) : base(container)
        {
            // The first lambda reads the property when it is invoked, so a delegate assigned later
            // through the public setter can take effect; otherwise the default is two minutes.
            KsnOperationTimeout = RegisterOverridableSingleton(() => KsnOperationTimeout, () => TimeSpan.FromMinutes(2));
            ZufLightStatisticsSender = RegisterSingleton(() => new ZufLightStatisticsSenderAdapterForPool(
                outprocServiceFacadeContainer.GetServicePool<IZufLightStatisticsSender>(true),
                outprocServiceFacadeContainer.ServiceOutprocControllerWithState(),
                supportInformationLogger(),
                KsnOperationTimeout()));
        }

        public Func<IZufLightStatisticsSender> ZufLightStatisticsSender { get; private set; }
        public Func<TimeSpan> KsnOperationTimeout { get; set; }
    }
}
