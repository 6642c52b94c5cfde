// Stand-in for Unity's WWW (Unity is not here): a real HTTP GET through HttpClient (file:// URLs read the file); text, bytes, texture, error.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task<byte[]> download;
		string failure;

		public WWW(string url)
		{
			this.url = url;
			download = Task.Run(() => Get(url));
		}

		async Task<byte[]> Get(string address)
		{
			try
			{
				if (address.StartsWith("file://")) return File.ReadAllBytes(new Uri(address).LocalPath);
				using (var response = await client.GetAsync(address))
				{
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					return await response.Content.ReadAsByteArrayAsync();
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
				return new byte[0];
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return download.IsCompleted; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? download.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		/// <summary>A blank texture named after the URL (images are not decoded).</summary>
		public Texture2D texture { get { return new Texture2D { name = url }; } }

		public AssetBundle assetBundle { get { return new AssetBundle(text); } }

		/// <summary>Unity frees the request's native resources here; the stand-in holds none.</summary>
		public void Dispose() { }
	}
}
