// Stand-in for the maker's data layer (BelneLia.ATUDataManager.ProductAttributes): which product
// edition the host runs. ECM is off unless a caller sets it; no setting turns it on.
namespace BelneLia.ATUDataManager
{
    public static class ProductAttributes
    {
        public static bool bProductIsECM;
    }
}
