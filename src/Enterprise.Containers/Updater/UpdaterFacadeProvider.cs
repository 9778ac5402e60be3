/*
 * Hands out one shared updater facade after filling in its configuration. Each call to
 * GetInitializedUpdater or CreateBasesInformationProvider replaces Config on the same
 * IUpdaterFacade instance, so a reference returned earlier sees the newest settings. Product data
 * comes from ProductSpecificUpdaterConfiguration, the installation id and temp folder are fixed at
 * construction, and a new session id is drawn on each call.
 */
using System;
using Enterprise.Common;
using Enterprise.UpdaterFacade;
using Enterprise.UpdaterPDK.Interfaces;

namespace Enterprise.Containers.Updater
{
    public sealed class UpdaterFacadeProvider : IUpdaterFacadeProvider
    {
        private readonly IUpdaterFacade _updaterFacade;
        private readonly ProductSpecificUpdaterConfiguration _updaterConfiguration;
        private readonly string _tempFolderPath;
        private readonly Guid _installationId;
        private readonly Random _sessionIdGenerator;

        public UpdaterFacadeProvider(IUpdaterFacade updaterFacade, ProductSpecificUpdaterConfiguration updaterConfiguration, string tempFolderPath, Guid installationId)
        {
            // The null checks cover the facade, the configuration and the temp folder;
            // installationId is a struct and cannot be null.
            AdvancedGuard.CheckValuesNotNull(new {updaterFacade, updaterConfiguration, tempFolderPath});
            _updaterFacade = updaterFacade;
            _updaterConfiguration = updaterConfiguration;
            _tempFolderPath = tempFolderPath;
            _installationId = installationId;
            _sessionIdGenerator = new Random();
        }

        public IBasesInformationProvider CreateBasesInformationProvider(BasesInstructionSet usedInstructionSet)
        {
            // Passes an empty serial number, so the returned facade is configured without a
            // licence serial.
            return GetInitializedUpdater(string.Empty, usedInstructionSet);
        }

        public IUpdaterFacade GetInitializedUpdater(string licenseSerialNumber, BasesInstructionSet usedInstructionSet)
        {
            // Builds a new UpdaterConfig on every call and assigns it to the shared facade before
            // returning that same facade.
            _updaterFacade.Config = new UpdaterConfig
                                        {
                                            ApplicationId = _updaterConfiguration.ApplicationIdentifier,
                                            SessionId = _sessionIdGenerator.Next(0, 255),
                                            InstallationId = _installationId,
                                            BuildNumber = _updaterConfiguration.ProductVersion,
                                            SerialNumber = licenseSerialNumber,
                                            ApplicationName = _updaterConfiguration.ApplicationName,
                                            UserInstructionSet = GetUserInstructionSet(usedInstructionSet),
                                            UpdatePatches = true,
                                            TempFolder = _tempFolderPath,
                                            UseIndex1901 = _updaterConfiguration.UseIndex1901,
                                        };
            return _updaterFacade;
        }

        /// <summary>
        /// Maps the enum to the updater's instruction set string: Basic gives "i386", BasicPlusXBit
        /// gives "x64", and Auto gives an empty string; any other value throws
        /// InvalidEnumValueException.
        /// </summary>
        private static string GetUserInstructionSet(BasesInstructionSet usedInstructionSet)
        {
            switch (usedInstructionSet)
            {
                case BasesInstructionSet.Basic:
                    return "i386";
                case BasesInstructionSet.BasicPlusXBit:
                    return "x64";
                case BasesInstructionSet.Auto:
                    return string.Empty;
                default:
                    throw new InvalidEnumValueException(usedInstructionSet);
            }
        }
    }
}
