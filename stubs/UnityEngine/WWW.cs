// Stand-in for the Unity engine's WWW: an HTTP GET in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW {
		static readonly HttpClient http = new HttpClient();
		volatile bool done;
		float received;
		Texture2D _texture;
		public string error;
		public byte[] bytes;
		readonly string url;

		public WWW( string url ) {
			this.url = url;
			Task.Run( () => Get( url ) );
		}

		/// <summary>
		/// Ignores version and caches nothing, so every call starts a fresh download, unlike Unity,
		/// which keeps downloaded bundles in its cache by version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload( string url, int version ) {
			return new WWW( url );
		}

		async Task Get( string url ) {
			try {
				using var response = await http.GetAsync( url, HttpCompletionOption.ResponseHeadersRead );
				if( !response.IsSuccessStatusCode ) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				var length = response.Content.Headers.ContentLength ?? 0;
				using var stream = await response.Content.ReadAsStreamAsync();
				var memory = new MemoryStream();
				var buffer = new byte[16384];
				int n;
				while( ( n = await stream.ReadAsync( buffer ) ) > 0 ) {
					memory.Write( buffer, 0, n );
					if( length > 0 ) received = Math.Min( 1, memory.Length / (float)length );
				}
				bytes = memory.ToArray();
			} catch( Exception e ) {
				error = e.Message;
				bytes = new byte[0];
			}
			done = true;
		}

		public bool isDone {
			get { return done; }
		}

		public float progress {
			get { return done ? 1 : received; }
		}

		public string text {
			get { return done ? Encoding.UTF8.GetString( bytes ) : null; }
		}

		public Texture2D texture {
			get {
				if( done && _texture == null ) {
					_texture = Texture2D.Read( new MemoryStream( bytes ) ) ?? new Texture2D( 8, 8 );
					_texture.name = Path.GetFileNameWithoutExtension( url );
				}
				return _texture;
			}
		}

		public AssetBundle assetBundle {
			get { return done && error == null ? new AssetBundle { data = bytes } : null; }
		}
	}
}
