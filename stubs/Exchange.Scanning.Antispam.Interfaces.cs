// Stand-in for the product's anti-spam engine interfaces (namespace Exchange.Scanning.Antispam.Interfaces): a small replacement written for this layer, not the product's code.
namespace Exchange.Scanning.Antispam.Interfaces
{
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warning,
        Error,
        Critical,
        Fatal,
        Abnormal
    }
}
