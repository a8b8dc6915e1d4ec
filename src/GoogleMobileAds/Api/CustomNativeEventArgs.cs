/*
 * Event data that hands a custom native template ad to its handlers.
 */
using System;
namespace GoogleMobileAds.Api
{
	public class CustomNativeEventArgs : EventArgs
	{
		public CustomNativeTemplateAd nativeAd { get; set; }
	}
}
