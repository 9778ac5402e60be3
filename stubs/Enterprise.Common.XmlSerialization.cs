// Stand-in for the product's XML serialization library (namespace Enterprise.Common.XmlSerialization): a small replacement written for this layer, not the product's code.
namespace Enterprise.Common.XmlSerialization
{
    public interface IXmlSerializerProvider
    {
    }

    public class NullableTypesSupportingXmlSerializersProvider : IXmlSerializerProvider
    {
        public NullableTypesSupportingXmlSerializersProvider(IXmlSerializerProvider innerProvider)
        {
        }
    }

    public class StoredXmlSerializersProvider : IXmlSerializerProvider
    {
        public StoredXmlSerializersProvider(string storedSerializersFolder)
        {
        }
    }
}
