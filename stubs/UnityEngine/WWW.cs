// Stand-in for Unity's UnityEngine.WWW: file:// URLs are read at once from disk; Facebook profile picture URLs
// (https://graph.facebook.com/ID/picture) answer with a blank placeholder texture; every other URL fails with `error`
// (there is no network). Yielding it in a coroutine resumes as soon as it is done.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly byte[] data;
        private Texture2D cachedTexture;

        public WWW(string url)
        {
            this.url = url;
            try
            {
                Uri uri = null;
                if (url != null && Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
                {
                    data = File.ReadAllBytes(uri.LocalPath);
                }
                else if (uri != null && uri.Host == "graph.facebook.com" && uri.AbsolutePath.EndsWith("/picture", StringComparison.Ordinal))
                {
                    data = new byte[0];
                }
                else
                {
                    error = "Cannot connect to destination host (the stand-in WWW serves file:// URLs and Facebook pictures only): " + url;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                error = e is FileNotFoundException || e is DirectoryNotFoundException
                    ? "404 Not Found: " + url
                    : e.Message;
            }
            isDone = true;
        }

        public string url { get; private set; }

        public bool isDone { get; private set; }

        public string error { get; private set; }

        public float progress { get { return isDone ? 1f : 0f; } }

        public int bytesDownloaded { get { return data == null ? 0 : data.Length; } }

        public byte[] bytes { get { return data ?? new byte[0]; } }

        public string text { get { return data == null ? string.Empty : Encoding.UTF8.GetString(data); } }

        // A texture sized from a PNG header when the data is a PNG; other data gives Unity's 8x8 placeholder size.
        public Texture2D texture
        {
            get
            {
                if (data == null)
                {
                    return null;
                }
                if (cachedTexture == null)
                {
                    int width = 8, height = 8;
                    if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
                    {
                        width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                        height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                    }
                    cachedTexture = new Texture2D(width, height);
                    cachedTexture.name = Path.GetFileNameWithoutExtension(new Uri(url).LocalPath);
                }
                return cachedTexture;
            }
        }

        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose() { }
    }
}
