// Stand-in for the product's configuration persistence library (namespace Enterprise.Configuration.Persistence): a small replacement written for this layer, not the product's code.
using Enterprise.Common.XmlSerialization;
using Enterprise.Configuration.Storage;

namespace Enterprise.Configuration.Persistence
{
    public interface IXmlSubsetSerializerProvider
    {
    }

    public class XmlSubsetSerializerProvider : IXmlSubsetSerializerProvider
    {
        public XmlSubsetSerializerProvider(ISubsetTypeManager subsetTypeManager, IXmlSerializerProvider xmlSerializerProvider)
        {
        }
    }
}
