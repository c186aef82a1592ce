/*
 * Native ad kinds; only a custom template type is defined.
 */
namespace GoogleMobileAds.Api
{
    public enum NativeAdType
    {
        CustomTemplate = 0,
    }
}
