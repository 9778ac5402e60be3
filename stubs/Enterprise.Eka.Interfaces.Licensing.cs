// Stand-in for the product's EKA licensing interfaces library (namespace Enterprise.Eka.Interfaces.Licensing): a small replacement written for this layer, not the product's code.
namespace Enterprise.Eka.Interfaces.Licensing
{
    public enum WellKnownAppInfoId
    {
        Default
    }
}
