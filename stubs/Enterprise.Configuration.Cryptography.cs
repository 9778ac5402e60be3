// Stand-in for the product's configuration cryptography library (namespace Enterprise.Configuration.Cryptography): a small replacement written for this layer, not the product's code.
namespace Enterprise.Configuration.Cryptography
{
    public class LoggerCryptographyCodecProvider
    {
        public LoggerCryptographyCodecProvider()
        {
        }
    }
}
