// Stand-in for the product's KSC integration interfaces (namespace Enterprise.Ksc.Integration.Interfaces): a small replacement written for this layer, not the product's code.
namespace Enterprise.Ksc.Integration.Interfaces
{
    public interface IProductSpecificKscEventsNotifier<T>
    {
    }

    public abstract class KscEventSettingsFactoryBase
    {
    }
}
