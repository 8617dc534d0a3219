using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Net.Http;
using System.Threading;
using u;

namespace Archiving
{
	public class FileDownloader
	{
		// Singleton HttpClient is strongly recommended by MS to avoid socket exhaustion
		private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

		// ------------------------
		// RETRY EXECUTOR
		// ------------------------
		public static T Retry<T>(System.Func<T> action, int retries = 3, int delayMs = 20000)
		{
			// With retries at 0 or below the loop never runs and default(T) is returned without
			// calling action.
			while (retries > 0)
			{
				try
				{
					return action();
				}
				catch
				{
					// The last failure is rethrown with its original stack; earlier ones are
					// swallowed. With the defaults that is at most 3 calls and about 40 seconds of
					// blocking sleep.
					if (retries == 1) throw;
					retries--;
					Thread.Sleep(delayMs);
				}
			}
			return default;
		}

		public static string DownloadToTempFile(string url)
		{
			string path = string.Empty;
			try
			{
				// The name is a prefix from AppConfig plus the current UTC tick count, so two
				// calls in the same tick map to the same path.
				path = Path.Combine(
					Path.GetTempPath(),
                    AppConfig.Q() + DateTime.UtcNow.Ticks);

				// DownloadMemory returns null on failure, so a failed download ends as a
				// NullReferenceException on the next line.
				using var stream = DownloadMemory(url);
				stream.Position = 0;

				ArchiveHelper.SaveStreamToFile(stream, path);
				return path;
			}
			catch (Exception)
			{
				throw;
			}
		}

		[Obsolete("Use DownloadTextToTempFileAsync to avoid deadlocks.")]
		public static string DownloadTextToTempFile(string url)
		{
			// Path.GetTempFileName creates an empty file, so the path exists on disk even when the
			// download later throws.
			var path = Path.GetTempFileName();
			DownloadTextToFile(url, path);
			return path;
		}

		public static async Task<string> DownloadTextToTempFileAsync(string url,
	CancellationToken ct = default)
		{
			var path = Path.GetTempFileName();
			await DownloadTextToFileAsync(url, path, ct).ConfigureAwait(false);
			return path;
		}

		[Obsolete("Use DownloadTextToFileAsync to avoid deadlocks.")]
		public static void DownloadTextToFile(string url, string path)
		{
			var text = string.Empty;

			// cache MemoryStream result into a local directly
			using (var stream = DownloadMemoryWithHandler(url, IgnoreProgress))
			{
				stream.Position = 0;
				text = TextDecoder.ConvertStreamToString(stream);
			}

			File.WriteAllText(path, text);
		}

		public static async Task DownloadTextToFileAsync(
	string url,
	string path,
	CancellationToken ct = default)
		{
			// The 20000 passed here is the delay in milliseconds between retries, not a timeout.
			var text = await DownloadTextAsync(
				url,
				20000,
				ct).ConfigureAwait(false);

			File.WriteAllText(path, text);
		}

		// -------------
		// TEXT DOWNLOAD
		// -------------
		[Obsolete("Use DownloadTextAsync to avoid deadlocks.")]
		public static string DownloadText(string url, int delay = 20000)
		{
			// Same policy as Retry: up to 3 attempts, the last failure rethrown, and the thread
			// blocked for delay milliseconds between attempts.
			int attempts = 3;
			while (attempts > 0)
			{
				try
				{
					var text = string.Empty;
					using (var stream = DownloadMemoryWithHandler(url, IgnoreProgress))
					{
						stream.Position = 0;
						text = TextDecoder.ConvertStreamToString(stream);
					}

					return text;
				}
				catch
				{
					if (attempts == 1) throw;
					attempts--;
					Thread.Sleep(delay);
				}
			}
			return string.Empty;
		}

		public static async Task<string> DownloadTextAsync(string url, int delay = 20000, CancellationToken ct = default)
		{
			int attempts = 3;
			while (attempts > 0)
			{
				try
				{
					// DownloadMemoryAsync catches every exception and returns null, so a failed
					// download returns an empty string at once and is never retried; only decoding
					// errors reach the retry below.
					using var stream = await DownloadMemoryAsync(url, IgnoreProgress)
					.ConfigureAwait(false);

					if (stream == null)
						return string.Empty;

					stream.Position = 0;
					return TextDecoder.ConvertStreamToString(stream);
				}
				catch
				{
					if (attempts == 1) throw;
					attempts--;
					// ct only cancels the wait between attempts; the download itself gets no token
					// and cannot be cancelled.
					await Task.Delay(delay, ct).ConfigureAwait(false);
				}
			}
			return string.Empty;
		}

		[Obsolete("Use DownloadTextAsync to avoid deadlocks.")]
		public static string DownloadString(string url)
		{
			var text = string.Empty;
			using (var stream = DownloadMemoryWithHandler(url, IgnoreProgress))
			{
				stream.Position = 0;
				text = TextDecoder.ConvertStreamToString(stream);
			}
			return text;
		}

		// ------------------
		// STREAM DOWNLOAD
		// ------------------
		public static async Task<MemoryStream> DownloadMemoryAsync(string url, HttpDownloader.ResponseHandler handler)
		{
			try
			{
				var downloader = new HttpDownloader();
				downloader.AddProgressHandler(handler); // progress
				// The caller owns the returned stream and must dispose it; its position is at the
				// end after the copy, so callers reset it to 0 before reading.
				var stream = new MemoryStream();

				await HttpStreamCopier
					.CopyAsync(httpClient, url, stream, downloader)
					.ConfigureAwait(false);

				return stream;
			}
			catch (Exception)
			{
				// Every failure, including a timeout from the shared client, turns into null;
				// callers must check for it.
				return null;
			}
		}

		// ----------------
		// DOWNLOAD TO FILE
		// ----------------
		public static async Task<bool> DownloadFileAsync(string url, string path, HttpDownloader.ResponseHandler handler)
		{
			try
			{
				var downloader = new HttpDownloader();
				downloader.AddProgressHandler(handler); // progress
				using (var output = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					await HttpStreamCopier
						.CopyAsync(
							httpClient,
							url,
							output,
							downloader
						)
						.ConfigureAwait(false);
					// true means the copy finished; on failure the file at path may remain partly
					// written or empty.
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static void IgnoreProgress(float progress)
		{
		}

		// Keep old API, but make it non-breaking by delegating to the new implementation.
		// NOTE: This method is intentionally blocking. For async usage, use DownloadMemoryAsync.
		[Obsolete("Use DownloadMemoryAsync to avoid deadlocks.")]
		public static MemoryStream DownloadMemoryWithHandler(string url, HttpDownloader.ResponseHandler handler)
		{
			// Task.Run moves the await onto the thread pool so a caller with a synchronization
			// context does not deadlock on .Result; failures inside still come back as null.
			return Task.Run(() => DownloadMemoryAsync(url, handler)).Result;
		}

		[Obsolete("Use DownloadMemoryAsync to avoid deadlocks.")]
		public static MemoryStream DownloadMemory(string url)
		{
			return Task.Run(() => DownloadMemoryAsync(url, IgnoreProgress)).Result;
		}

		[Obsolete("Use DownloadGzipStringAsync to avoid deadlocks.")]
		public static string DownloadGzipString(string url)
		{
			// Null is not checked here, so a failed download throws a NullReferenceException.
			var stream = DownloadMemory(url); // blocking
			stream.Position = 0;
			return TextDecoder.ConvertStreamToString(ArchiveHelper.GunzipStream(stream)); // decompress + decode
		}

		public static async Task<string> DownloadGzipStringAsync(string url,
		CancellationToken ct = default)
		{
			var stream = await DownloadMemoryAsync(url, IgnoreProgress)
				.ConfigureAwait(false);

			if (stream == null)
				return string.Empty;

			stream.Position = 0;
			return TextDecoder.ConvertStreamToString(ArchiveHelper.GunzipStream(stream));
		}

		/// <summary>
		/// No file is created when the download fails, yet the path is still returned; callers must
		/// check that it exists.
		/// </summary>
		public static async Task<string> DownloadDecompressedToTempAsync(string url)
		{
			var path = GetRandomTempPath();

			return await DownloadDecompressedAsync(url, path)
					.ConfigureAwait(false);
		}

		public static async Task<string> DownloadDecompressedAsync(string url, string path)
		{
			var stream = await DownloadMemoryAsync(url, IgnoreProgress)
				.ConfigureAwait(false);

			if (stream == null)
				return path;

			stream.Position = 0;

			// Decompress: try GZip, then the archive format, else copy the raw content
			if (ArchiveHelper.IsGzipStream(stream))
			{
				stream.Position = 0;
				using var decompressed = ArchiveHelper.GunzipStream(stream);
				using var decompressedFile = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
				decompressed.Position = 0;
				decompressed.CopyTo(decompressedFile);
				return path;
			}


			stream.Position = 0;
			if (ArchiveHelper.IsZipStream(stream))
			{
				stream.Position = 0;
				using var entry = ArchiveHelper.ExtractFirstZipEntry(stream) ?? throw new InvalidDataException();
				using var entryFile = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
				entry.Position = 0;
				entry.CopyTo(entryFile);
				return path;
			}

			stream.Position = 0;
			using var rawFile = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
			stream.CopyTo(rawFile);
			return path;
		}

		public static async Task<string> DownloadFileDecompressedAsync(
	string url,
	string path,
	CancellationToken ct = default)
		{
			// The download goes to a separate temporary file first so the format can be detected
			// before path is written.
			var tempFile = GetRandomTempPath();

			try
			{
				var ok = await DownloadFileStreamAsync(
					url,
					tempFile,
					IgnoreProgress).ConfigureAwait(false);

				// The boolean from DownloadFileStreamAsync hides the cause, so only the URL goes
				// into this exception.
				if (!ok)
					throw new IOException(AppConfig.R() + url);

				using (var input = new FileStream(
					tempFile,
					FileMode.Open,
					FileAccess.Read,
					FileShare.Read))
				{
					// GZip first
					if (ArchiveHelper.IsGzipStream(input))
					{
						input.Position = 0;
						using var output = new FileStream(
							path,
							FileMode.Create,
							FileAccess.Write,
							FileShare.None);

						ICSharpCode.SharpZipLib.GZip.GZip.Decompress(
							input,
							output,
							false);

						return path;
					}

					input.Position = 0;

					// Archive
					if (ArchiveHelper.IsZipStream(input))
					{
						input.Position = 0;

						ArchiveHelper.ExtractFirstZipEntryToFile(
							input,
							path);

						return path;
					}
				}

				// Fallback raw file
				File.Copy(
					tempFile,
					path,
					true);

				return path;
			}
			finally
			{
				// Deleting the temporary file is best effort; a failure here must not hide the
				// result or the exception from the try block.
				try { File.Delete(tempFile); } catch { }
			}
		}

		private static string GetRandomTempPath()
		{
			// GetRandomFileName only builds a name; unlike GetTempFileName, no file is created.
			return Path.Combine(
				Path.GetTempPath(),
				Path.GetRandomFileName());
		}

		public static Task<HttpResponseMessage> GetResponseAsync(string url,
	CancellationToken ct = default)
		{
			// ResponseHeadersRead returns once the headers arrive; the caller owns the response
			// and must dispose it to release the connection.
			return httpClient.GetAsync(
				url,
				HttpCompletionOption.ResponseHeadersRead,
				ct);
		}

		public static async Task<bool> DownloadFileStreamAsync(
	string url,
	string path,
	HttpDownloader.ResponseHandler handler)
		{
			try
			{
				var downloader = new HttpDownloader();
				downloader.AddProgressHandler(handler);

				using var output = new FileStream(
					path,
					FileMode.Create,
					FileAccess.Write,
					FileShare.None);

				await HttpStreamCopier.CopyAsync(
					httpClient,
					url,
					output,
					downloader).ConfigureAwait(false);

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}


		// -----------------------------
		// DOWNLOAD TO RANDOM TEMP FILE
		// -----------------------------
		public static string DownloadToRandomTempFile(string url)
		{
			// Each retry builds a new random path, so a failed attempt can leave a file behind
			// under an earlier name.
			return Retry(() =>
			{
                var path = Path.Combine(Path.GetTempPath(), AppConfig.Q() + Path.GetRandomFileName());
				// download binary to file
				using (var stream = FileCache.GetFileStream(url, AppConfig.M()))
				{
					stream.Position = 0;
					ArchiveHelper.SaveStreamToFile(stream, path);
				}

				return path;
			});
		}
		// ======================
		// STREAM DOWNLOAD ASYNC
		// ======================
		public static Task<MemoryStream> DownloadMemoryDefaultAsync(string url)
			=> DownloadMemoryCopyAsync(url, IgnoreProgress);

		public static async Task<MemoryStream> DownloadMemoryCopyAsync(
	string url,
	HttpDownloader.ResponseHandler handler)
		{
			try
			{
				var downloader = new HttpDownloader();
				downloader.AddProgressHandler(handler);
				var stream = new MemoryStream();

				await HttpStreamCopier
					.CopyAsync(
						httpClient,
						url,
						stream,
						downloader).ConfigureAwait(false);

				return stream;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static async Task<MemoryStream> DownloadMemoryStreamAsync(
	string url,
	HttpDownloader.ResponseHandler handler)
		{
			try
			{
				var downloader = new HttpDownloader();
				downloader.AddProgressHandler(handler);
				var stream = new MemoryStream();

				await HttpStreamCopier
					.CopyAsync(
						httpClient,
						url,
						stream,
						downloader).ConfigureAwait(false);

				return stream;
			}
			catch (Exception)
			{
				return null;
			}
		}

		// ======================
		// DOWNLOAD TO FILE ASYNC
		// ======================
		public static Task<bool> DownloadFileDefaultAsync(
	string url,
	string path)
			=> DownloadFileAsync(url, path, IgnoreProgress);

		// ======================
		// DOWNLOAD TO TEMP FILE
		// ======================
		[Obsolete("Use DownloadFileToTempFileAsync to avoid deadlocks.")]
		public static string DownloadFileToTempFile(string url)
		{
			var path = Path.GetTempFileName();
			// The boolean is ignored, so on failure the returned path points to an empty or partly
			// written file.
			var ok = Task.Run(() => DownloadFileAsync(url, path, IgnoreProgress)).Result;
			return path;
		}
		public static async Task<string> DownloadFileToTempFileAsync(
	string url,
	CancellationToken ct = default)
		{
			var tempFile = Path.GetTempFileName();

			// The result is ignored, so a failed download still returns the path of the empty
			// temporary file.
			await DownloadFileAsync(
				url,
				tempFile,
				IgnoreProgress).ConfigureAwait(false);

			return tempFile;
		}
	}
}
