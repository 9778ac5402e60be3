// Stand-in for the product's EKA framework interfaces (namespace Enterprise.Eka.Interfaces): a small replacement written for this layer, not the product's code.
namespace Enterprise.Eka.Interfaces
{
    public interface IEkaEnvironment
    {
    }

    public interface IEkaTracer
    {
    }

    public enum EkaTraceLevel
    {
        AI_COMMON,
        Minimal,
        Fatal,
        Error,
        Important,
        Warning,
        Information,
        Debug,
        Maximum
    }
}
