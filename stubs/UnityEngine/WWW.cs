// Stand-in for the Unity engine: WWW, a real HTTP request (System.Net.Http) run in the background;
// a coroutine that yields it waits until isDone. file:// URLs read the file. Setting RedirectBase
// sends every http(s) URL to that base instead (scheme, host and port replaced; path and query kept),
// so the game can talk to a server on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        /// <summary>When set (e.g. "http://127.0.0.1:8080"), every http(s) request goes there.</summary>
        public static string RedirectBase;

        static readonly HttpClient _client = new HttpClient();
        static int _running;
        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        readonly string _url, _cacheFile;
        volatile bool _isDone;
        volatile float _progress;
        byte[] _bytes;
        string _error;
        Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        AssetBundle _assetBundle;
        bool _assetBundleRead;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
        {
            _url = url;
            _cacheFile = cacheFile;
            Interlocked.Increment(ref _running);
            Task.Run(() => Run(postData, headers));
        }

        /// <summary>Like Unity: an asset bundle kept in a cache folder under persistentDataPath, by URL
        /// and version; downloaded only when not kept yet.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url))).Substring(0, 32);
            return new WWW(url, null, null, Path.Combine(Caching.Folder, hash + "_" + version));
        }

        /// <summary>Set last, after everything else the request fills in.</summary>
        public bool isDone { get { return _isDone; } }
        public float progress { get { return _progress; } }
        public string error { get { return _isDone ? _error : null; } }
        public byte[] bytes { get { return _isDone && _bytes != null ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>The response's headers; the status line is under "NULL", as in Unity.</summary>
        public Dictionary<string, string> responseHeaders { get { return _isDone ? _headers : new Dictionary<string, string>(); } }

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

        public AssetBundle assetBundle
        {
            get
            {
                if (!_assetBundleRead && _isDone && _error == null)
                {
                    _assetBundleRead = true;
                    _assetBundle = AssetBundle.FromBytes(_bytes, _url);
                }
                return _assetBundle;
            }
        }

        public void Dispose() { _cancel.Cancel(); }

        /// <summary>The player's part at quit: requests already sent get up to this long to finish.</summary>
        public static void WaitForRunning(int milliseconds)
        {
            SpinWait.SpinUntil(() => Volatile.Read(ref _running) == 0, milliseconds);
        }

        static string Redirect(string url)
        {
            if (string.IsNullOrEmpty(RedirectBase)) return url;
            var target = new Uri(RedirectBase);
            var builder = new UriBuilder(new Uri(url)) { Scheme = target.Scheme, Host = target.Host, Port = target.Port };
            return builder.Uri.AbsoluteUri;
        }

        // Runs on a worker thread; whatever happens, it ends with Finish.
        async Task Run(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (_cacheFile != null && File.Exists(_cacheFile)) _bytes = File.ReadAllBytes(_cacheFile);
                else if (_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) ReadFile(new Uri(_url).LocalPath);
                else await Send(Redirect(_url), postData, headers);
            }
            catch (OperationCanceledException) { _error = "aborted"; }
            catch (HttpRequestException e) { _error = "Cannot connect to destination host (" + e.Message + ")"; }
            catch (Exception e) { _error = e.Message; }
            Finish();
        }

        void ReadFile(string path)
        {
            try { _bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { _error = "Couldn't open file " + path; }
        }

        async Task Send(string target, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    {
                        // a content header (Content-Type ...): replaces the default
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
            using (HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
            {
                int status = (int)response.StatusCode;
                _headers["NULL"] = "HTTP/" + response.Version + " " + status + " " + response.ReasonPhrase;
                foreach (var h in response.Headers) _headers[h.Key] = string.Join(", ", h.Value);
                foreach (var h in response.Content.Headers) _headers[h.Key] = string.Join(", ", h.Value);
                long total = response.Content.Headers.ContentLength ?? -1;
                var body = new MemoryStream();
                using (Stream stream = await response.Content.ReadAsStreamAsync(_cancel.Token))
                {
                    var buffer = new byte[16384];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, _cancel.Token)) > 0)
                    {
                        body.Write(buffer, 0, read);
                        if (total > 0) _progress = Math.Min(1f, (float)body.Length / total);
                    }
                }
                _bytes = body.ToArray();
                if (status < 200 || status > 299) _error = status + " " + response.ReasonPhrase;
                else if (_cacheFile != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_cacheFile));
                    File.WriteAllBytes(_cacheFile, _bytes);
                }
            }
        }

        void Finish()
        {
            _progress = 1f;
            _isDone = true;
            Interlocked.Decrement(ref _running);
        }
    }
}
