// Stand-in for the product's updater services library (namespace Enterprise.UpdaterFacade.UpdaterServices): a small replacement written for this layer, not the product's code.
using Enterprise.Common;
using Enterprise.Common.Logging;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    public interface IBasesInformationService
    {
    }

    public interface IBasesOperations
    {
    }

    public interface IConcurrenceGuard
    {
    }

    public interface IUpdateService
    {
    }

    public interface IUpdaterService
    {
    }

    public class BasesInformationService : IBasesInformationService
    {
        public BasesInformationService(IUpdaterFacadeProvider updaterFacadeProvider, IConcurrenceGuard concurrenceGuard, ICurrentTimeProvider currentTimeProvider)
        {
        }
    }

    public class ConcurrenceGuard : IConcurrenceGuard
    {
        public ConcurrenceGuard()
        {
        }
    }

    public class TestableUpdaterServiceDecorator : IUpdateService
    {
        public TestableUpdaterServiceDecorator(IUpdateService inner)
        {
            Inner = inner;
        }

        public IUpdateService Inner { get; }
    }

    public class UpdateService : IUpdateService
    {
        public UpdateService(IUpdaterFacadeProvider updaterFacadeProvider, ISupportInformationLogger supportInformationLogger, IConcurrenceGuard concurrenceGuard, UpdateReportBuilder updateReportBuilder)
        {
            UpdaterFacadeProvider = updaterFacadeProvider;
        }

        public IUpdaterFacadeProvider UpdaterFacadeProvider { get; }
    }

    public class UpdaterService : IUpdaterService
    {
        public UpdaterService(UpdaterServiceArguments arguments)
        {
            Arguments = arguments;
        }

        public UpdaterServiceArguments Arguments { get; }
    }

    public class UpdaterServiceArguments
    {
        public UpdaterServiceArguments()
        {
        }

        public object BasesOperations { get; set; }
    }
}
