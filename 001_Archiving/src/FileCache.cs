/*
 * Downloads files from URLs and keeps them on disk, handing back a local copy that is recent and
 * large enough instead of downloading again. GetFileAsync picks the system temp directory or a
 * folder beside the assembly, depending on UseTempStorage. Each target path is guarded by a
 * SemaphoreSlim from a shared static dictionary, keyed by a hash of the path, so concurrent
 * callers in the process don't download it twice. Downloads land in a randomly named file and are
 * then moved onto the target. The synchronous helpers and ReadCachedFile block on GetFileAsync and
 * send files that FileDecryptor.B flags through FileDecryptor.a, deleting the file and downloading
 * it once more when that throws a cryptographic or platform error.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Archiving
{
    public class FileCache
    {
        /// <summary>
        /// One semaphore per lock key, shared by every FileCache instance; entries are added on
        /// first use and kept for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> _downloadLocks =
          new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.Ordinal);

        public string GetAssemblyDirectory()
        {
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(codeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            return Path.GetDirectoryName(path);
        }
        /// <summary>
        /// Creates the folder on each call if it is missing, so callers can write into it straight
        /// away.
        /// </summary>
        private string GetCacheDirectory()
        {
              string cacheDirectory = Path.Combine(GetAssemblyDirectory(), u.AppConfig.I());
              if (!Directory.Exists(cacheDirectory))
              {
                    Directory.CreateDirectory(cacheDirectory);
              }
              return cacheDirectory;
        }
        private static bool UseTempStorage()
        {
            string firstVariable =Environment.GetEnvironmentVariable(u.AppConfig.i());
            string secondVariable= Environment.GetEnvironmentVariable(u.AppConfig.J());
            string thirdVariable= Environment.GetEnvironmentVariable(u.AppConfig.j());
            // The expression reduces to "any of the three variables is non-empty": with only the
            // second one set, the bracket is false, its negation true, and temp storage is used.
            return !(string.IsNullOrEmpty(firstVariable) && string.IsNullOrEmpty(secondVariable)) || !string.IsNullOrEmpty(thirdVariable);
        }

        /// <summary>
        /// Returns the local path, or an empty string when the download reports failure;
        /// minimumSize defaults to 102400 bytes (100 KiB).
        /// </summary>
        public async Task<string> GetFileAsync(string url, string fileName = "", long minimumSize = 102400L)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                  fileName = Path.GetFileName(new Uri(url).LocalPath);

            if (UseTempStorage())
            {
                  string tempPath = Path.Combine(Path.GetTempPath(), fileName);
                  // The lock is per full target path, so different file names download in
                  // parallel.
                  string downloadLockKey = GetLockKey(tempPath);
                  var downloadGate = GetDownloadLock(downloadLockKey);
                  bool lockTaken = false;
                  try
                  {
                        // Waits at most 30 seconds; on timeout lockTaken stays false, so the
                        // finally block does not release a semaphore it never took.
                        lockTaken = await downloadGate.WaitAsync(TimeSpan.FromSeconds(30)).ConfigureAwait(false);
                        if (!lockTaken)
                              throw new TimeoutException(u.AppConfig.q() + downloadLockKey);

                        if (System.IO.File.Exists(tempPath))
                        {
                              FileInfo fi = new FileInfo(tempPath);
                              double age = (DateTime.Now - fi.LastWriteTime).TotalDays;
                              // A copy written within the last 30 days (local time) and at least
                              // minimumSize bytes is reused; a 50 KiB file is downloaded again
                              // even if it is one day old.
                              if (age <= 30 && fi.Length >= minimumSize)
                                    return tempPath;
                        }

                        // The download goes to a random name first, so a partial file never
                        // appears at tempPath.
                        string tempDownloadPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                        try
                        {
                              bool downloaded = await FileDownloader.DownloadFileStreamAsync(url, tempDownloadPath, OnProgress);
                              if (downloaded && File.Exists(tempDownloadPath))
                              {
                                    MoveWithRetry(tempDownloadPath, tempPath);
                                    return tempPath;
                              }
                              // A failed download leaves any older file at tempPath in place but
                              // still returns an empty string.
                              TryDelete(tempDownloadPath);
                              return string.Empty;
                        }
                        catch
                        {
                              TryDelete(tempDownloadPath);
                              throw;
                        }
                  }
                  finally
                  {
                        if (lockTaken) downloadGate.Release();
                  }
            }

            string cacheDirectory = GetCacheDirectory();
            string cachePath = Path.Combine(cacheDirectory, fileName);

            if (!Directory.Exists(cacheDirectory)) Directory.CreateDirectory(cacheDirectory);

            // Both branches take their semaphores from the same dictionary, keyed by their own
            // paths.
            string normalizedCachePath = GetLockKey(cachePath);
            var appDataGate = GetDownloadLock(normalizedCachePath);
            bool appDataLockTaken = false;
            try
            {
                  appDataLockTaken = await appDataGate.WaitAsync(TimeSpan.FromSeconds(30)).ConfigureAwait(false);
                  if (!appDataLockTaken)
                        throw new TimeoutException(u.AppConfig.q() + normalizedCachePath);

                  bool needsDownload = false;
                  if (!System.IO.File.Exists(cachePath))
                  {
                        needsDownload = true;
                  }
                  else
                  {
                        FileInfo fi = new FileInfo(cachePath);
                        double age = (DateTime.Now - fi.LastWriteTime).TotalDays;
                        // A file older than 30 days is always refreshed; a younger one smaller
                        // than minimumSize is refreshed only when FileDecryptor.B returns false
                        // for it.
                        if (age > 30) needsDownload = true;
                        else if (fi.Length < minimumSize && !FileDecryptor.B(cachePath)) needsDownload = true;
                  }

                  if (needsDownload)
                  {
                        // The temporary name is inside the cache directory, so the later move
                        // stays on one volume.
                        string tempPath = Path.Combine(cacheDirectory, Path.GetRandomFileName());
                        try
                        {
                              bool downloaded = await FileDownloader.DownloadFileStreamAsync(url, tempPath, OnProgress);
                              if (downloaded && System.IO.File.Exists(tempPath))
                              {
                                    MoveWithRetry(tempPath, cachePath);
                                    // FileDecryptor.ay runs only on freshly moved files, not on
                                    // copies reused from the cache.
                                    FileDecryptor.ay(cachePath);
                              }
                              else
                              {
                                    // An existing cached file is left untouched when the refresh
                                    // fails.
                                    TryDelete(tempPath);
                              }
                        }
                        catch
                        {
                              TryDelete(tempPath);
                              throw;
                        }
                  }

                  // After a failed refresh the older cached copy is still returned; the result is
                  // empty only when no file exists at all.
                  return File.Exists(cachePath) ? cachePath : string.Empty;
            }
            finally
            {
                  if (appDataLockTaken) appDataGate.Release();
            }
      }

        public static string GetFile(string url, string fileName = "")
        {
            FileCache cache = new FileCache();
            // Running GetFileAsync on the thread pool keeps its continuations off the caller's
            // synchronization context while .Result blocks.
            string path = Task.Run(() => cache.GetFileAsync(url, fileName)).Result;
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return path;
            // Files not flagged by FileDecryptor.B are returned as cached; flagged ones are
            // written out to a separate file in the temp directory.
            if (!FileDecryptor.B(path)) return path;

            string tempPath = Path.Combine(Path.GetTempPath(), u.AppConfig.K() + Path.GetFileName(path));
            // An existing output file is reused as is, without comparing it to the cached file.
            if (!System.IO.File.Exists(tempPath))
            {
                try
                {
                    using (var source = FileDecryptor.a(path))
                    {
                        using (var destination = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            source.CopyTo(destination);
                        }
                    }
                }
                catch (Exception ex) when (ex is CryptographicException || ex is PlatformNotSupportedException)
                {
                    // The cached file is deleted and fetched again for one more try; an exception
                    // from that retry propagates to the caller.
                    TryDelete(path);
                    path = Task.Run(() => cache.GetFileAsync(url, fileName)).Result;
                    if (string.IsNullOrEmpty(path) || !File.Exists(path)) return string.Empty;
                    using (var src = FileDecryptor.a(path))
                    using (var dst = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                        src.CopyTo(dst);
                }
            }

            return tempPath;
        }

        public static string ReadFileText(string url, string fileName = "")
        {
            FileCache cache = new FileCache();
            string path = Task.Run(() => cache.GetFileAsync(url, fileName)).Result;
            // The exception message ends with the path, which is empty when the download failed.
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) throw new FileNotFoundException(u.AppConfig.k() + path);
            using (var stream = ReadCachedFile(cache, url, fileName, path))
            using (var reader = new StreamReader(stream))
            { return reader.ReadToEnd(); }
        }

        /// <summary>
        /// The caller owns and must dispose the returned MemoryStream.
        /// </summary>
        public static MemoryStream GetFileStream(string url, string fileName = "")
        {
            FileCache cache = new FileCache();
            string path = Task.Run(() => cache.GetFileAsync(url, fileName)).Result;
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) throw new FileNotFoundException(u.AppConfig.k() + path);
            return ReadCachedFile(cache, url, fileName, path);
        }

        public static async Task<Stream> GetStreamAsync(string url, string fileName = "", long streamThreshold = 100 * 1024 * 1024,global::System.Threading.CancellationToken cancellationToken = default)
        {
            // Outside temp-storage mode this takes the cached path; the cancellation token is used
            // only on the direct-download path below.
            if (!UseTempStorage())
            {
                  FileCache cache = new FileCache();
                  string cachedPath = await cache.GetFileAsync(url, fileName).ConfigureAwait(false);
                  if (string.IsNullOrEmpty(cachedPath) || !File.Exists(cachedPath))
                        throw new FileNotFoundException(u.AppConfig.k() + cachedPath);
                  return ReadCachedFile(cache, url, fileName, cachedPath);
            }

            using var response = await FileDownloader.GetResponseAsync(url, cancellationToken).ConfigureAwait(false);
            // A non-success status throws here, before any body is read.
            response.EnsureSuccessStatusCode();
            long? contentLength = response.Content.Headers.ContentLength;
            // Only a known length above the threshold (default 104,857,600 bytes) is spooled to
            // disk: a 200 MB body goes to a file, a 50 MB body or one with no Content-Length goes
            // to memory.
            if (contentLength.HasValue && contentLength.Value > streamThreshold)
            {
                  string tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                  try
                  {
                        using (var content = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        using (var spoolFile = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                              await content.CopyToAsync(spoolFile, 81920, cancellationToken).ConfigureAwait(false);
                  }
                  catch
                  {
                        // The partial spool file is removed before the exception propagates.
                        TryDelete(tempPath);
                        throw;
                  }
                  return new TempFileStream(tempPath);
            }
            MemoryStream memoryStream = new MemoryStream();
            using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                  await stream.CopyToAsync(memoryStream, 81920, cancellationToken).ConfigureAwait(false);
            // Rewound so the caller reads from the first byte.
            memoryStream.Position = 0;
            return memoryStream;
        }
        private void OnProgress(float progress) { }
        /// <summary>
        /// Unflagged files are copied into memory so the file handle closes before returning;
        /// flagged files go through FileDecryptor.a, with one delete-and-download retry on a
        /// cryptographic or platform error.
        /// </summary>
        private static MemoryStream ReadCachedFile(FileCache owner, string url, string fileName, string path)
        {
            if (!FileDecryptor.B(path))
            {
                  using (var fileStream = OpenWithRetry(path))
                  {
                        MemoryStream memoryStream = new MemoryStream();
                        fileStream.CopyTo(memoryStream);
                        memoryStream.Position = 0;
                        return memoryStream;
                  }
            }
            try
            {
                  return FileDecryptor.a(path);
            }
            catch (Exception ex) when (ex is CryptographicException || ex is PlatformNotSupportedException)
            {
                  TryDelete(path);
                  string regeneratedPath = Task.Run(() => owner.GetFileAsync(url, fileName)).Result;
                  if (string.IsNullOrEmpty(regeneratedPath) || !File.Exists(regeneratedPath))
                        throw new FileNotFoundException(u.AppConfig.L() + url);
                  return FileDecryptor.a(regeneratedPath);
            }
        }

        private static SemaphoreSlim GetDownloadLock(string key) =>
            _downloadLocks.GetOrAdd(key, static _ => new SemaphoreSlim(1, 1));

        /// <summary>
        /// The path is hashed exactly as given and looked up with an ordinal comparer, so C:\A and
        /// c:\a get different locks.
        /// </summary>
        private static string GetLockKey(string path)
        {
            using var sha = SHA256.Create();
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(path));
            // BitConverter.ToString yields 32 hyphen-separated byte pairs such as AB-CD-..., which
            // are then passed through the configured replacement.
            string hex = BitConverter.ToString(hash).Replace(u.AppConfig.l(), u.AppConfig.M());
            return u.AppConfig.m() + hex;
        }

        private static FileStream OpenWithRetry(string path, int maxAttempts = 5, int baseDelayMs = 500)
        {
            IOException lastException = null;
            for (int attempt = 0; attempt < maxAttempts; attempt++)
            {
                try
                {
                    // Sharing read, write and delete lets the open succeed while other handles
                    // write to or delete the file.
                    return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete);
                }
                catch (IOException ex)
                {
                    lastException = ex;
                    if (attempt == maxAttempts - 1) throw;
                    // Backoff doubles: 500, 1000, 2000 and 4000 ms between five attempts, 7.5 s in
                    // total; exceptions other than IOException are not retried.
                    Thread.Sleep(baseDelayMs * (1 << attempt));
                }
            }
            // Reached only when maxAttempts is zero or less, so lastException is null and a new
            // IOException is built.
            throw lastException ?? new IOException(u.AppConfig.N() + maxAttempts + u.AppConfig.n() + path);
        }

        private static void MoveWithRetry(string source, string destination, int maxAttempts = 3, int delayMs = 500)
      {
            IOException lastException = null;
            for (int attempt = 0; attempt < maxAttempts; attempt++)
            {
                try
                {
                    // File.Move without overwrite throws when the destination exists, so it is
                    // deleted first; the two steps are separate, not atomic.
                    if (System.IO.File.Exists(destination)) System.IO.File.Delete(destination);
                    System.IO.File.Move(source, destination);
                    return; // success
                }
                catch (IOException ex)
                {
                    lastException = ex;
                    if (attempt == maxAttempts - 1)
                    {
                        // Final attempt failed: another thread or process may have already moved the
                        // file to the destination. If the destination now exists, treat as success
                        // and clean up the temp file.
                        if (System.IO.File.Exists(destination))
                        {
                            TryDelete(source);
                            return;
                        }
                        throw;
                    }
                    // Uses a fixed delay, unlike the doubling backoff in OpenWithRetry.
                    Thread.Sleep(delayMs);
                }
            }
            // Reached only when maxAttempts is zero or less.
            throw lastException ?? new IOException(u.AppConfig.O() + destination);
        }

      /// <summary>
      /// Best effort: a file that cannot be deleted is left behind without any error.
      /// </summary>
      private static void TryDelete(string path)
      {
            if (!File.Exists(path)) return;
            try
            {
                  File.Delete(path);
            }
            catch
            {
                  // intentionally swallowed
            }
      }
    }
}
