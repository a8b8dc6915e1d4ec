// Stand-in for GoogleMobileAds.Api.CustomNativeTemplateAd (Google Mobile Ads): a native template ad carried by CustomNativeEventArgs; nothing is ever served.
namespace GoogleMobileAds.Api
{
    public class CustomNativeTemplateAd
    {
    }
}
