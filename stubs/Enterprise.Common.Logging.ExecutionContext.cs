// Stand-in for the product's logging execution-context library (namespace Enterprise.Common.Logging.ExecutionContext): a small replacement written for this layer, not the product's code.
namespace Enterprise.Common.Logging.ExecutionContext
{
    public interface IExecutionContextManager
    {
    }

    public class ExecutionContextManager : IExecutionContextManager
    {
        public ExecutionContextManager()
        {
        }
    }
}
