// Stand-in for the product's configuration validation library (namespace Enterprise.Configuration.Validation): a small replacement written for this layer, not the product's code.
namespace Enterprise.Configuration.Validation
{
    public interface ISubsetValidator
    {
    }
}
