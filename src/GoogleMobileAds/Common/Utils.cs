using System;
using GoogleMobileAds.Api;
using UnityEngine;
#if UNITY_ANDROID || UNITY_IOS || UNITY_EDITOR
using GoogleMobileAds;
#endif

namespace GoogleMobileAds.Common
{
    internal class Utils
    {
        public static Texture2D GetTexture2DFromByteArray(Byte[] img)
        {
            Texture2D texture = new Texture2D(1, 1);
            if (texture.LoadImage(img) == false)
            {
                // LoadImage did not have any data in it
                throw new InvalidOperationException(@"Could not load custom native template
                        image asset as texture");
            }

            return texture;
        }
    }
}
