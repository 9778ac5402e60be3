// Stand-in for the product's configuration storage library (namespace Enterprise.Configuration.Storage): a small replacement written for this layer, not the product's code.
using Enterprise.Configuration.Validation;

namespace Enterprise.Configuration.Storage
{
    public interface ISubsetTypeManager
    {
    }

    public class SubsetTypeManager : ISubsetTypeManager, ISubsetValidator
    {
        public SubsetTypeManager()
        {
        }
    }
}
