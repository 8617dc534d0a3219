using System.Net.Http;

namespace Archiving
{
    public class HttpDownloader
    {
        public delegate void ResponseHandler(float progress);

        internal ResponseHandler Progress;

        public void AddProgressHandler(ResponseHandler handler)
        {
            Progress += handler;
        }
    }

    public static class HttpStreamCopier
    {
        /// <summary>
        /// GETs url, fails on a non-success status, copies the body into destination and reports
        /// progress in percent through the downloader's handler when the length is known.
        /// </summary>
        public static async Task CopyAsync(HttpClient client, string url, Stream destination, HttpDownloader downloader)
        {
            using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            long? length = response.Content.Headers.ContentLength;
            using var source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            var buffer = new byte[81920];
            long copied = 0;
            int read;
            while ((read = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
            {
                await destination.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                copied += read;
                if (length > 0)
                    downloader.Progress?.Invoke(copied * 100f / length.Value);
            }
        }
    }
}
