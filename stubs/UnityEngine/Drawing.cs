// Stand-in for the Unity engine's drawing data: meshes, materials, shaders, textures and renderers (nothing is drawn).
using System.Collections.Generic;
using System.IO;
using StbImageSharp;

namespace UnityEngine {
	public class Mesh : Object {
		public Vector3[] vertices;
		public Vector2[] uv, uv1, uv2;
		public int[] triangles;
		public Color32[] colors32;
		public Bounds bounds;

		public void RecalculateBounds() {
			if( vertices == null || vertices.Length == 0 ) {
				bounds = new Bounds();
				return;
			}
			Vector3 min = vertices[0], max = vertices[0];
			foreach( var v in vertices ) {
				min = new Vector3( Mathf.Min( min.x, v.x ), Mathf.Min( min.y, v.y ), Mathf.Min( min.z, v.z ) );
				max = new Vector3( Mathf.Max( max.x, v.x ), Mathf.Max( max.y, v.y ), Mathf.Max( max.z, v.z ) );
			}
			bounds = new Bounds( ( min + max ) / 2, max - min );
		}
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;

		public Mesh mesh {
			// Gives the shared mesh itself, unlike Unity, where reading mesh makes and assigns a
			// copy of the shared one.
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material sharedMaterial;
		Material own;

		public Material material {
			get {
				if( own == null || !ReferenceEquals( own, sharedMaterial ) ) sharedMaterial = own = sharedMaterial == null ? new Material( (Shader)null ) : new Material( sharedMaterial );
				return own;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class Material : Object {
		public Shader shader;
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Material( Shader shader ) {
			this.shader = shader;
		}

		public Material( Material source ) {
			name = source.name;
			shader = source.shader;
			floats = new Dictionary<string, float>( source.floats );
			textures = new Dictionary<string, Texture>( source.textures );
			scales = new Dictionary<string, Vector2>( source.scales );
			offsets = new Dictionary<string, Vector2>( source.offsets );
		}

		public Texture mainTexture {
			get { return GetTexture( "_MainTex" ); }
			set { SetTexture( "_MainTex", value ); }
		}

		public Vector2 mainTextureScale {
			get { return GetTextureScale( "_MainTex" ); }
			set { SetTextureScale( "_MainTex", value ); }
		}

		public float GetFloat( string name ) { return floats.TryGetValue( name, out var f ) ? f : 0; }
		public void SetFloat( string name, float value ) { floats[name] = value; }
		public Texture GetTexture( string name ) { return textures.TryGetValue( name, out var t ) ? t : null; }
		public void SetTexture( string name, Texture value ) { textures[name] = value; }
		public Vector2 GetTextureScale( string name ) { return scales.TryGetValue( name, out var v ) ? v : Vector2.one; }
		public void SetTextureScale( string name, Vector2 value ) { scales[name] = value; }
		public void SetTextureOffset( string name, Vector2 value ) { offsets[name] = value; }
	}

	public class Shader : Object {
		public int maximumLOD;

		/// <summary>
		/// Every name gives a new shader here, unlike Unity, which gives null when no shader of
		/// that name is found.
		/// </summary>
		public static Shader Find( string name ) {
			return new Shader { name = name };
		}
	}

	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object {
		protected int w, h;
		public TextureWrapMode wrapMode;

		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	public class Texture2D : Texture {
		/// <summary>
		/// Keeps only the size; unlike Unity's Texture2D, no pixels are stored.
		/// </summary>
		public Texture2D( int width, int height ) {
			w = width;
			h = height;
		}

		internal static Texture2D Read( Stream stream ) {
			var info = ImageInfo.FromStream( stream );
			return info == null ? null : new Texture2D( info.Value.Width, info.Value.Height );
		}
	}
}
