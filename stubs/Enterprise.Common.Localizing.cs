// Stand-in for the product's localization library (namespace Enterprise.Common.Localizing): a small replacement written for this layer, not the product's code; it holds the product's strings in their plainest form.
using System.Globalization;
using System.IO;

namespace Enterprise.Common.Localizing
{
    public interface IResourceProvider
    {
        string GetString_Scanner_FallbackModeIsEnabled(string componentName);

        string GetString_KsnServerIsUnavailable();
    }

    public interface IResourceProviderFactory
    {
        IResourceProvider CreateResourceProvider(CultureInfo culture);
    }

    public class ResourceProvider : IResourceProvider
    {
        private const string ScannerFallbackModeIsEnabled = "{0}: the scanning service does not respond; the fallback mode is enabled.";
        private const string KsnServerIsUnavailable = "KSN server is unavailable";

        public ResourceProvider()
        {
        }

        public string GetString_Scanner_FallbackModeIsEnabled(string componentName)
        {
            return string.Format(CultureInfo.InvariantCulture, ScannerFallbackModeIsEnabled, componentName);
        }

        public string GetString_KsnServerIsUnavailable()
        {
            return KsnServerIsUnavailable;
        }
    }

    public class ProductLocalizationProvider
    {
        private const string CultureFileName = "culture.txt";

        private readonly string _installationFolder;

        public ProductLocalizationProvider(string installationFolder)
        {
            _installationFolder = installationFolder;
        }

        public CultureInfo CreateCultureInfo()
        {
            var cultureFilePath = Path.Combine(_installationFolder, CultureFileName);
            if (!File.Exists(cultureFilePath))
            {
                return CultureInfo.InvariantCulture;
            }

            return CultureInfo.GetCultureInfo(File.ReadAllText(cultureFilePath).Trim());
        }
    }
}

namespace Enterprise.Resources.Strings
{
}
