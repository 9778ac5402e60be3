// Stand-in for the product's antivirus scanning library (namespace Enterprise.Scanning.Antivirus): a small replacement written for this layer, not the product's code.
using System.IO;
using System.Linq;
using Enterprise.AmPDK.Interfaces;
using Enterprise.AmPDK.Interop;
using Enterprise.Common.Logging;
using Enterprise.Logging;
using Enterprise.ObjectStore;

namespace Enterprise.Scanning.Antivirus
{
    public interface IProductAntivirusScanner
    {
    }

    public class AntivirusExclusionChecker
    {
        public AntivirusExclusionChecker(IComponentLogger logger)
        {
        }
    }

    public class AntivirusScannerStatusProvider
    {
        private readonly IProductAntivirusScanner _scanner;

        public AntivirusScannerStatusProvider(IProductAntivirusScanner scanner, IObjectStore objectStore, ISupportInformationLogger supportInformationLogger)
        {
            _scanner = scanner;
        }

        public bool CheckEngineIsInNormalMode()
        {
            var scannerFacade = (_scanner as ProductAntivirusScanner)?.Scanner as ScannerFacade;
            var basesFolder = scannerFacade?.Infrastructure?.Config?.BasesFolder;
            return !string.IsNullOrEmpty(basesFolder) && Directory.Exists(basesFolder) && Directory.EnumerateFiles(basesFolder).Any();
        }
    }

    public class ProductAntivirusScanner : IProductAntivirusScanner
    {
        public ProductAntivirusScanner(IAntivirusScanner scanner, IObjectStore objectStore, AntivirusExclusionChecker exclusionChecker, IMemoryLogFlusher memoryLogFlusher)
        {
            Scanner = scanner;
        }

        public IAntivirusScanner Scanner { get; }
    }

    public class TestableProductAntivirusScannerDecorator : IProductAntivirusScanner
    {
        public TestableProductAntivirusScannerDecorator(IProductAntivirusScanner inner)
        {
            Inner = inner;
        }

        public IProductAntivirusScanner Inner { get; }
    }
}
