/*
 * Contract for out-of-process service containers: supply a termination waiter and the directory
 * for dumps.
 */
using Enterprise.Common.OutprocInfrastructure;

namespace Enterprise.Containers
{
    public interface IOutprocServiceContainerDeclaration
    {
        ITerminationWaiter GetTerminationWaiter();

        string GetDumpsDirectory();
    }
}
