// Stand-in for UnityEngine.Caching (Unity engine): the bundle cache, files under <persistentDataPath>/Cache keyed by address and version.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Caching
    {
        internal static string cachePath
        {
            get { return Path.Combine(Application.persistentDataPath, "Cache"); }
        }

        // Deletes every cached bundle; false when the cache could not be removed.
        public static bool CleanCache()
        {
            try
            {
                if (Directory.Exists(cachePath)) Directory.Delete(cachePath, true);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        internal static string PathFor(string url, int version)
        {
            string key = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url))).Substring(0, 32).ToLowerInvariant();
            return Path.Combine(cachePath, key, version.ToString() + ".bundle");
        }
    }
}
