using System;
using Enterprise.Common.LiteContainer;
using Enterprise.UpdaterFacade;
using Enterprise.UpdaterFacade.UpdaterServices;
using Enterprise.UpdaterFacade.UpdaterServices.Adapters;

namespace Enterprise.Containers.Updater
{
    /// <summary>
    /// Контейнер обновления баз антивируса.
    /// </summary>
    public class AntivirusUpdaterContainer
    {
        /// <summary>
        /// Создает новый экземпляр контейнера обновлений AntivirusUpdaterContainer.
        /// </summary>
        /// <param name="container">Вмещающий в себя контейнер.</param>
        /// <param name="antivirusUpdaterArguments">Параметры конструктора.</param>
        public AntivirusUpdaterContainer(ILiteContainerContentManager container, Func<UpdaterServiceArguments> antivirusUpdaterArguments)
        {
            // antivirusUpdaterArguments is invoked separately by each factory here, not once and
            // shared. AntivirusUpdaterService has a public setter, so callers can replace this
            // factory.
            AntivirusUpdaterService = container.RegisterSingleton<IUpdaterService>(() => new UpdaterService(antivirusUpdaterArguments()));
            // If BasesOperations does not implement IBasesOperations, the explicit cast throws
            // InvalidCastException when the factory runs. A null value passes through as null.
            AntivirusBasesOperations = container.RegisterSingleton(() => (IBasesOperations)antivirusUpdaterArguments().BasesOperations);
        }

        /// <summary>
        /// Сервис обновления баз антивируса.
        /// </summary>
        public Func<IUpdaterService> AntivirusUpdaterService { get; set; }

        /// <summary>
        /// Существующие операторы обновления баз антивируса.
        /// </summary>
        public Func<IBasesOperations> AntivirusBasesOperations { get; private set; }
    }
}
