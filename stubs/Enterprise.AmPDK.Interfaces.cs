// Stand-in for the product's anti-malware PDK interfaces (namespace Enterprise.AmPDK.Interfaces): a small replacement written for this layer, not the product's code.
namespace Enterprise.AmPDK.Interfaces
{
    public interface IAntivirusScanner
    {
    }
}
