using _Microsoft.Android.Resource.Designer;

namespace PriceChecker.Mobile
{
    public partial class Resource : ResourceConstant
    {
    }
}
