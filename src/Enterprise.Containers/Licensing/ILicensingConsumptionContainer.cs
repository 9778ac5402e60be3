/*
 * Declares the four factories a licensing consumption container exposes: status provider, status
 * refresher, status change event manager and key data provider, each as a Func.
 */
using System;
using Enterprise.Licensing;
using Enterprise.Licensing.LicensingStatus;

namespace Enterprise.Containers.Licensing
{
    public interface ILicensingConsumptionContainer
    {
        Func<ILicensingStatusProvider> LicensingStatusProvider { get; }

        Func<ILicensingStatusRefresher> LicensingStatusRefresher { get; }

        Func<LicensingStatusChangedEventManager> LicensingStatusManager { get; }

        Func<ILicensingKeyDataProvider> LicensingKeyDataProvider { get; }
    }
}
