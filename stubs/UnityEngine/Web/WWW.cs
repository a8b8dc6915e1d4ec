// Stand-in for UnityEngine.WWW (Unity engine): a real download (http/https with HttpClient, file:// from disk) on a background task; a coroutine can yield it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });
        static readonly List<Task> pending = new List<Task>();

        readonly string requestUrl;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data;
        string failure;
        AssetBundle bundle;

        public WWW(string url)
        {
            requestUrl = url;
            Begin(() => Fetch(url, cancel.Token));
        }

        WWW(string url, string cacheFile)
        {
            requestUrl = url;
            Begin(() => FetchCached(url, cacheFile, cancel.Token));
        }

        // The bundle at url, from the cache when this version is stored there, otherwise downloaded and stored.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, Caching.PathFor(url, version));
        }

        // Host hook: blocks until every request started so far has finished, or the timeout passes; true when none is left running.
        public static bool WaitForPending(int millisecondsTimeout)
        {
            Task[] running;
            lock (pending)
            {
                pending.RemoveAll(t => t.IsCompleted);
                running = pending.ToArray();
            }
            return running.Length == 0 || Task.WaitAll(running, millisecondsTimeout);
        }

        public override bool keepWaiting { get { return !done; } }

        public bool isDone { get { return done; } }

        /// <summary>
        /// Unity reports a fraction between 0 and 1 while the download runs. This stub stays at 0
        /// until the request is done and then jumps to 1.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }

        public string url { get { return requestUrl; } }

        public string error { get { return done ? failure : null; } }

        public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }

        public string text
        {
            get
            {
                if (!done || data == null) return string.Empty;
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        // Null until done, or when the data is not a bundle.
        public AssetBundle assetBundle
        {
            get
            {
                if (!done || failure != null || data == null) return null;
                if (bundle == null) bundle = AssetBundle.FromBytes(data, BundleName(requestUrl));
                return bundle;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        void Begin(Func<Task> work)
        {
            Task task = Task.Run(async () =>
            {
                try
                {
                    await work();
                }
                catch (OperationCanceledException)
                {
                    failure = "Aborted";
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
                done = true;
            });
            lock (pending) pending.Add(task);
        }

        async Task Fetch(string address, CancellationToken token)
        {
            Uri uri;
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
            {
                failure = "Malformed URL: " + address;
                return;
            }
            if (uri.IsFile)
            {
                string path = uri.LocalPath;
                if (!File.Exists(path))
                {
                    failure = "Couldn't open file " + path;
                    return;
                }
                data = await File.ReadAllBytesAsync(path, token);
                return;
            }
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                failure = "Unsupported URL: " + address;
                return;
            }
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(uri, token))
                {
                    data = await response.Content.ReadAsByteArrayAsync(token);
                    if (!response.IsSuccessStatusCode)
                        failure = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (HttpRequestException e)
            {
                failure = "Cannot connect to destination host: " + e.Message;
            }
        }

        async Task FetchCached(string address, string cacheFile, CancellationToken token)
        {
            if (File.Exists(cacheFile))
            {
                data = await File.ReadAllBytesAsync(cacheFile, token);
                return;
            }
            await Fetch(address, token);
            if (failure != null) return;
            if (!AssetBundle.IsBundle(data))
            {
                failure = "The data downloaded from " + address + " is not a valid AssetBundle";
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
            string temp = cacheFile + ".part";
            await File.WriteAllBytesAsync(temp, data, token);
            File.Move(temp, cacheFile, true);
        }

        static string BundleName(string address)
        {
            Uri uri;
            if (Uri.TryCreate(address, UriKind.Absolute, out uri))
                return Path.GetFileName(uri.LocalPath);
            return address;
        }
    }
}
