// Stand-in for Unity (UnityEngine): WWW downloads (file:// and http:// really read, in the background), asset
// bundles made from the bytes, and the Caching store kept in the data folder.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		private static readonly HttpClient s_Http = new HttpClient();
		private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		private readonly Task m_Task;
		private volatile bool m_bDone;
		private volatile float m_fProgress;
		private byte[] m_Bytes;
		private string m_strError;
		private AssetBundle m_Bundle;

		public WWW(string url) : this(url, null) { }
		private WWW(string url, string cacheFile)
		{
			this.url = url;
			CancellationToken token = m_Cancel.Token;
			m_Task = Task.Run(async () =>
			{
				try
				{
					byte[] data;
					if (cacheFile != null && File.Exists(cacheFile)) data = await File.ReadAllBytesAsync(cacheFile, token);
					else
					{
						data = await Fetch(token);
						if (cacheFile != null)
						{
							Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
							string part = cacheFile + "." + Guid.NewGuid().ToString("N") + ".part";
							await File.WriteAllBytesAsync(part, data, token);
							File.Move(part, cacheFile, true);
						}
					}
					m_Bytes = data;
				}
				catch (OperationCanceledException) { m_strError = "aborted"; }
				catch (Exception e) { m_strError = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message; }
				m_fProgress = 1f;
				m_bDone = true;
			});
		}

		// Reads the cached copy of (url, version) if Caching holds it, else downloads it and stores it there.
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, Caching.PathFor(url, version)); }

		public string url { get; }
		// The stand-in's frames take no real time; so that a download spans the frames it would in Unity, asking
		// whether it is done waits for it up to a frame's real time.
		public bool isDone { get { if (!m_bDone) m_Task.Wait(TimeSpan.FromSeconds(StandInDriver.FrameTime)); return m_bDone; } }
		public float progress { get { return m_fProgress; } }
		public string error { get { return m_bDone ? m_strError : null; } }
		public byte[] bytes { get { return m_bDone && m_Bytes != null ? m_Bytes : new byte[0]; } }
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_bDone || m_strError != null || m_Bytes == null) return null;
				return m_Bundle ?? (m_Bundle = new AssetBundle(m_Bytes) { name = Path.GetFileNameWithoutExtension(url) });
			}
		}
		public void Dispose() { m_Cancel.Cancel(); }

		private async Task<byte[]> Fetch(CancellationToken token)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				// file:///abs/path and file:////abs/path are absolute; file://c:/x keeps its (Windows) path.
				string path = Uri.UnescapeDataString(url.Substring(7));
				if (path.StartsWith("/")) path = "/" + path.TrimStart('/');
				if (!File.Exists(path)) throw new IOException("Couldn't open file " + path);
				return await File.ReadAllBytesAsync(path, token);
			}
			if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException("Unsupported URL: " + url);
			using (HttpResponseMessage response = await s_Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token))
			{
				if (!response.IsSuccessStatusCode) throw new IOException((int)response.StatusCode + " " + response.ReasonPhrase);
				long total = response.Content.Headers.ContentLength ?? 0;
				using (Stream stream = await response.Content.ReadAsStreamAsync(token))
				using (MemoryStream ms = new MemoryStream())
				{
					byte[] buffer = new byte[81920];
					int n;
					while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
					{
						ms.Write(buffer, 0, n);
						if (total > 0) m_fProgress = Math.Min(0.99f, ms.Length / (float)total);
					}
					return ms.ToArray();
				}
			}
		}
	}

	public sealed class AssetBundle : Object
	{
		private readonly byte[] m_Bytes;
		internal AssetBundle(byte[] bytes) { m_Bytes = bytes; }
		// An unloaded bundle is destroyed (it compares equal to null).
		public void Unload(bool unloadAllLoadedObjects) { m_bDestroyed = true; }
	}

	public static class Caching
	{
		private static string Folder { get { return Path.Combine(StandInDriver.DataFolder, "Cache"); } }
		internal static string PathFor(string url, int version)
		{
			return Path.Combine(Folder, Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant() + "_" + version);
		}
		public static bool IsVersionCached(string url, int version) { return File.Exists(PathFor(url, version)); }
	}
}
