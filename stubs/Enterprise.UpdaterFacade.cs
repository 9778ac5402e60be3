// Stand-in for the product's updater facade library (namespace Enterprise.UpdaterFacade): a small replacement written for this layer, not the product's code.
using Enterprise.Eka.Interfaces;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.UpdaterFacade
{
    public interface IUpdaterEnvironment : IEkaEnvironment
    {
    }

    public interface IUpdaterFacadeProvider
    {
        IBasesInformationProvider CreateBasesInformationProvider(BasesInstructionSet usedInstructionSet);
        IUpdaterFacade GetInitializedUpdater(string licenseSerialNumber, BasesInstructionSet usedInstructionSet);
    }

    public class ProductSpecificUpdaterConfiguration
    {
        public ProductSpecificUpdaterConfiguration(string applicationIdentifier, string productVersion, string applicationName, bool useIndex1901)
        {
            ApplicationIdentifier = applicationIdentifier;
            ProductVersion = productVersion;
            ApplicationName = applicationName;
            UseIndex1901 = useIndex1901;
        }

        public string ApplicationIdentifier { get; }
        public string ProductVersion { get; }
        public string ApplicationName { get; }
        public bool UseIndex1901 { get; }
    }

    public class UpdateReportBuilder
    {
        public UpdateReportBuilder()
        {
        }
    }
}
