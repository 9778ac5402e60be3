// Stand-in for the product's updater PDK interfaces (namespace Enterprise.UpdaterPDK.Interfaces): a small replacement written for this layer, not the product's code.
using System;

namespace Enterprise.UpdaterPDK.Interfaces
{
    public interface IBasesInformationProvider
    {
    }

    public interface IUpdaterFacade : IBasesInformationProvider
    {
        UpdaterConfig Config { get; set; }
    }

    public class UpdaterConfig
    {
        public UpdaterConfig()
        {
        }

        public string ApplicationId { get; set; }
        public int SessionId { get; set; }
        public Guid InstallationId { get; set; }
        public string BuildNumber { get; set; }
        public string SerialNumber { get; set; }
        public string ApplicationName { get; set; }
        public string UserInstructionSet { get; set; }
        public bool UpdatePatches { get; set; }
        public string TempFolder { get; set; }
        public bool UseIndex1901 { get; set; }
    }

    public enum BasesInstructionSet
    {
        Auto,
        Basic,
        BasicPlusXBit
    }
}
