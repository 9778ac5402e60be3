// Stand-in for the product's ZUF light statistics interfaces (namespace Enterprise.Eka.Interfaces.ZufLight): a small replacement written for this layer, not the product's code.
namespace Enterprise.Eka.Interfaces.ZufLight
{
    public interface IZufLightStatisticsSender
    {
    }
}
