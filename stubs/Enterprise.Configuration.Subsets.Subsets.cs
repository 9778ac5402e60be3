// Stand-in for the product's product settings subsets (namespace Enterprise.Configuration.Subsets.Subsets): a small replacement written for this layer, not the product's code.
namespace Enterprise.Configuration.Subsets.Subsets
{
    public interface IProductFolders
    {
        string DataFolderPath { get; }
    }
}
