// Stand-in for Unity: WWW, a real HTTP GET through HttpClient.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task request;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }

        public WWW(string url) { request = Get(url); }

        async Task Get(string url)
        {
            try
            {
                using var response = await client.GetAsync(url);
                bytes = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { error = e.Message; }
        }

        public override bool keepWaiting => !request.IsCompleted;

        // A texture of the size in the PNG header (big-endian width and height at bytes 16 and 20); null if not a PNG.
        public Texture2D texture
        {
            get
            {
                var b = bytes;
                if (b == null || b.Length < 24 || b[0] != 0x89 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G') return null;
                return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
            }
        }

        public void Dispose() { }
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s);
    }
}
