// Stand-in for the product's configuration logging library (namespace Enterprise.Configuration.Logging): a small replacement written for this layer, not the product's code.
using Enterprise.Common.Logging;
using Enterprise.Configuration.Cryptography;

namespace Enterprise.Configuration.Logging
{
    public enum ConfigurationEventType
    {
    }

    public class SubsetsVersionWatcherLogger
    {
        public SubsetsVersionWatcherLogger(IComponentIdAwareComponentLogger<ConfigurationEventType> logger, LoggerCryptographyCodecProvider cryptographyCodecProvider)
        {
        }
    }
}
