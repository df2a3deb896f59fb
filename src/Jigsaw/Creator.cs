/*
 * Builds the playable puzzle from the jigsaw's mask data. CreatePieces runs first because it
 * stores the jigsaw that every other method reads. It creates a board transform and the materials
 * for each atlas and each shadow texture. It adds the image, border and background planes, then
 * one Piece object per mask piece, and a second pass links neighbours and flags edge pieces before
 * Sort assigns depths. SetImage swaps the picture on the shared materials, SetPreview fades the
 * image plane, and Unload destroys the piece objects, materials and plane meshes made here.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Jigsaw {
	[Serializable]
	public class Creator {

		// shaders

		public Shader pieceShader;
		public Shader clippedPieceShader;
		public Shader piecePlacedTransformShader;
		public Shader piecePlacedShader;
		public Shader shadowShader;
		public Shader pieceShineShader;
		public Shader imageShader;
		public Shader borderShader;
		public Shader backgroundShader;

		public Texture2D pieceShineTexture;
		public Texture2D pieceTransformTexture;
		public Texture2D borderTexture;
		public Texture2D backgroundTexture;

		public Material imageMaterial;
		public Material borderMaterial;
		public Material backgroundMaterial;

		public float backgroundScale = 1;

		// privates

		private Jigsaw jigsaw;
		/// <summary>
		/// One flag per piece index, cleared by every Sort, marking pieces whose z was already set
		/// through their group.
		/// </summary>
		private bool[] alreadySorted;

		/// <summary>
		/// One material per atlas texture, shared by every piece on that atlas, so a texture change
		/// on one material shows on all of those pieces at once.
		/// </summary>
		public Material[] pieceMaterials;
		public Material[] clippedPieceMaterials;
		public Material[] piecePlacedTransformMaterials;
		public Material[] piecePlacedMaterials;
		public Material[] shadowMaterials;
		public Material[] shineMaterials;

		/// <summary>
		/// Kept only so Unload can destroy them.
		/// </summary>
		private Mesh imageMesh;
		private Mesh borderMesh;
		private Mesh backgroundMesh;

		// methods

		public void SetPreview( float value ) {
			Tween.Stop( "jigsaw-image-preview" );
			Tween.Value( 0.5f, 0 ).From( imageMaterial.GetFloat( "_ImageAlpha" ) ).To( value ).Tags( "jigsaw-game", "jigsaw-image-preview" ).OnUpdate( ( f ) => {
				imageMaterial.SetFloat( "_ImageAlpha", f );
			} ).Start();
		}

		/// <summary>
		/// Does nothing before CreatePieces has stored a jigsaw; a null newImage leaves every
		/// texture as it is.
		/// </summary>
		public void SetImage( Texture newImage ) {

			if( jigsaw == null ) return;

			// After this call jigsaw.image is never null, even when newImage is null.
			if( jigsaw.image == null ) {
				jigsaw.image = new Texture();
			}

			if( newImage != null ) {

				jigsaw.image = newImage;

				imageMaterial.mainTexture = newImage;

				// The loop bound, atlasTextures.Length, is the length CreatePieces gave all four
				// material arrays.
				for( int i = 0; i < jigsaw.mask.atlasTextures.Length; i++ ) {
					pieceMaterials[i].mainTexture = newImage;
					clippedPieceMaterials[i].mainTexture = newImage;
					piecePlacedTransformMaterials[i].mainTexture = newImage;
					piecePlacedMaterials[i].mainTexture = newImage;
				}
			}
		}

		public void CreatePieces( Jigsaw jigsaw, bool lowQuality ) {

			this.jigsaw = jigsaw;

			jigsaw.board = new GameObject( "board" ).transform;
			jigsaw.board.parent = jigsaw.transform;
			jigsaw.board.localPosition = Vector3.zero;
			jigsaw.board.localEulerAngles = Vector3.zero;
			jigsaw.board.localScale = Vector3.one;


			// shaders
			var maskWidth = jigsaw.mask.width;
			var maskHeight = jigsaw.mask.height;
			var atlasTexturesLength = jigsaw.mask.atlasTextures.Length;
			var shadowTexturesLength = jigsaw.mask.shadowTextures.Length;

			// Bump maps need normal quality, at most 1000 pieces and exactly one bump map per
			// atlas; with 1200 pieces this is false and lodLevel becomes 120.
			bool useBumpMap = !lowQuality && jigsaw.mask.pieces.Length <= 1000 && jigsaw.mask.bumpmapTextures != null && jigsaw.mask.bumpmapTextures.Length == atlasTexturesLength;
			int lodLevel = useBumpMap ? 450 : 120;

			// maximumLOD makes Unity skip subshaders whose LOD is above the cap, so 120 or 450
			// picks the variant these shaders render with.
			pieceShader.maximumLOD = lodLevel;
			clippedPieceShader.maximumLOD = lodLevel;
			piecePlacedShader.maximumLOD = lodLevel;
			shadowShader.maximumLOD = lodLevel;

			pieceMaterials = new Material[atlasTexturesLength];
			clippedPieceMaterials = new Material[atlasTexturesLength];
			piecePlacedTransformMaterials = new Material[atlasTexturesLength];
			piecePlacedMaterials = new Material[atlasTexturesLength];
			shineMaterials = new Material[atlasTexturesLength];
			shadowMaterials = new Material[shadowTexturesLength];

			imageMaterial = new Material( imageShader ) { mainTexture = jigsaw.image };
			imageMaterial.SetFloat( "_ImageAlpha", 0 );
			// Mask units map to world units at 100 to 1, the same scale used for piece positions;
			// the z offsets of image, border and background keep the three planes apart in depth.
			imageMesh = CreatePlane( "image", jigsaw.mask.width / 100f, jigsaw.mask.height / 100f, 0.0005f, imageMaterial );

			borderMaterial = new Material( borderShader ) { mainTexture = borderTexture };
			borderMesh = CreateBorder( 0.0003f, borderMaterial );

			// With panSize 1 and mask width 1024 this gives 10.24 + 2 × 20.48 = 51.2 wide and 7.68
			// + 2 × 15.36 = 38.4 high; both sizes scale by mask.width / 1024.
			var backgroundWidth = ( 10.24f + ( jigsaw.touchManager.panSize + 1 ) * 10.24f * 2 ) * jigsaw.mask.width / 1024;
			var backgroundHeight = ( 7.68f + ( jigsaw.touchManager.panSize + 1 ) * 7.68f * 2 ) * jigsaw.mask.width / 1024;

			// Approximates screen pixels per world unit: with a 2048-pixel screen, a largest
			// screenSize of 5.12 and localScale.x 1, this is 2048 / 10.24 = 200.
			var screenScale = Mathf.Max( Screen.width, Screen.height ) / ( 2f * Mathf.Max( Mathf.Abs( jigsaw.touchManager.screenSize.x ), Mathf.Abs( jigsaw.touchManager.screenSize.y ) ) / jigsaw.transform.localScale.x );

			// Tiling equals the on-screen pixel span divided by the texture size: 200 × 51.2 =
			// 10240 pixels over a 512-pixel texture repeats it 20 times.
			var scaleX = ( screenScale * backgroundWidth ) / backgroundTexture.width;
			var scaleY = ( screenScale * backgroundHeight ) / backgroundTexture.height;

			backgroundMaterial = new Material( backgroundShader ) { mainTexture = backgroundTexture };
			backgroundMaterial.mainTextureScale = new Vector2( scaleX * backgroundScale, scaleY * backgroundScale );

			backgroundMesh = CreatePlane( "background", backgroundWidth, backgroundHeight, 0.001f, backgroundMaterial );

			for( int i = 0; i < atlasTexturesLength; i++ ) {

				pieceMaterials[i] = new Material( pieceShader ) { mainTexture = jigsaw.image };
				clippedPieceMaterials[i] = new Material( clippedPieceShader ) { mainTexture = jigsaw.image };
				piecePlacedTransformMaterials[i] = new Material( piecePlacedTransformShader ) { mainTexture = jigsaw.image };
				piecePlacedMaterials[i] = new Material( piecePlacedShader ) { mainTexture = jigsaw.image };

				shineMaterials[i] = new Material( pieceShineShader );
				// The shine texture is tiled at a quarter scale, while the placed-transform
				// material maps its own _ShineTex once across the piece.
				shineMaterials[i].SetTexture( "_ShineTex", pieceShineTexture );
				shineMaterials[i].SetTextureScale( "_ShineTex", new Vector2( 0.25f, 0.25f ) );

				piecePlacedTransformMaterials[i].SetTexture( "_ShineTex", pieceTransformTexture );
				piecePlacedTransformMaterials[i].SetTextureScale( "_ShineTex", new Vector2( 1f, 1f ) );

				var atlasTexture = jigsaw.mask.atlasTextures[i];

				pieceMaterials[i].SetTexture( "_Atlas", atlasTexture );
				clippedPieceMaterials[i].SetTexture( "_Atlas", atlasTexture );
				piecePlacedTransformMaterials[i].SetTexture( "_Atlas", atlasTexture );
				piecePlacedMaterials[i].SetTexture( "_Atlas", atlasTexture );

				shineMaterials[i].mainTexture = atlasTexture;

				// Only three of the four piece materials get the bump map; the placed-transform
				// material never does.
				if( useBumpMap ) {
					var bumpmapTexture = jigsaw.mask.bumpmapTextures[i];
					pieceMaterials[i].SetTexture( "_Bumpmap", bumpmapTexture );
					clippedPieceMaterials[i].SetTexture( "_Bumpmap", bumpmapTexture );
					piecePlacedMaterials[i].SetTexture( "_Bumpmap", bumpmapTexture );
				}
			}

			for( int i = 0; i < shadowTexturesLength; i++ ) {
				shadowMaterials[i] = new Material( shadowShader ) { mainTexture = jigsaw.mask.shadowTextures[i] };
			}

			jigsaw.pieces = new Piece[jigsaw.mask.pieces.Length];

			for( int i = 0; i < jigsaw.pieces.Length; i++ ) {

				var pieceData = jigsaw.mask.pieces[i];
				// Follows dupIndex links until one is negative. If piece 7 points to 3 and 3 has
				// -1, piece 7 takes its vertices, triangles, atlas, shadow, uv1 and opaque data
				// from piece 3. It keeps its own uv, size and centre, so identical shapes share
				// geometry but show different parts of the image.
				var indexPieceData = pieceData;
				while( indexPieceData.dupIndex >= 0 ) indexPieceData = jigsaw.mask.pieces[indexPieceData.dupIndex];

				var atlasIndex = indexPieceData.atlasIndex;
				var shadowIndex = indexPieceData.shadowIndex;
				var width = pieceData.w;
				var height = pieceData.h;
				var cx = pieceData.cx;
				var cy = pieceData.cy;
				var uv = pieceData.uv;
				var uv1 = indexPieceData.uv1;
				var shadowUv = indexPieceData.shadowUv;
				var vertices = indexPieceData.vertices;
				var shadowVertices = indexPieceData.shadowVertices;
				var triangles = indexPieceData.triangles;
				var opaqueData = indexPieceData.opaqueData;

				Mesh mesh = new Mesh { vertices = vertices, uv = uv, uv1 = uv1, triangles = triangles };
				mesh.RecalculateBounds();
				var gameObject = CreateObject( i.ToString(), mesh, pieceMaterials[atlasIndex], jigsaw.board );
				var piece = gameObject.AddComponent<Piece>();
				jigsaw.pieces[i] = piece;

				piece.jigsaw = jigsaw;
				piece.material = pieceMaterials[atlasIndex];
				piece.clippedMaterial = clippedPieceMaterials[atlasIndex];
				piece.placedTransformMaterial = piecePlacedTransformMaterials[atlasIndex];
				piece.placedMaterial = piecePlacedMaterials[atlasIndex];
				piece.pieceMesh = mesh;
				piece.index = i;
				// Stacking order starts equal to the index.
				piece.order = i;
				piece.cx = cx;
				piece.cy = cy;
				piece.width = width;
				piece.height = height;
				piece.shineMaterial = shineMaterials[atlasIndex];
				piece.opaqueData = opaqueData;
				// A fresh piece forms a group of one: it lists only itself, flags only its own
				// index and is its own main piece.
				piece.connectedPieces = new List<Piece>( pieceData.neighbors.Length + 1 );
				piece.connectedPieces.Add( piece );
				piece.connectedPiecesField = new bool[jigsaw.pieces.Length];
				piece.connectedPiecesField[piece.index] = true;
				piece.mainPiece = piece;
				piece.tr = gameObject.transform;
				// Centres are in mask units, so cx 250 places the piece at x 2.5.
				piece.SetPosition( cx / 100f, cy / 100f, 0 );

				if( useBumpMap ) {
					// Unity requires colors32 to match the vertex count, so this four-entry array
					// assumes four-vertex piece meshes. The slice child sits 0.000005 behind the
					// piece.
					var sliceMesh = new Mesh { vertices = vertices, uv = uv, uv1 = uv1, triangles = triangles };
					var color = new Color32( 0, 0, 63, 255 );
					sliceMesh.colors32 = new[] { color, color, color, color };
					sliceMesh.RecalculateBounds();
					piece.sliceMesh = sliceMesh;
					var slice = CreateObject( "slice", sliceMesh, pieceMaterials[atlasIndex], piece.tr ).transform;
					slice.localPosition = new Vector3( 0, 0, 0.000005f );
					piece.slice = slice;
				}

				// The shadow reuses the piece triangles, so shadowVertices must keep the same
				// count and order as vertices. It starts hidden, 0.1 behind the piece.
				mesh = new Mesh { vertices = shadowVertices, uv = shadowUv, triangles = triangles };
				mesh.RecalculateBounds();
				piece.shadow = CreateObject( "shadow", mesh, shadowMaterials[shadowIndex], piece.tr ).transform;
				piece.shadow.localPosition = new Vector3( 0, 0, 0.1f );
				piece.shadowMesh = mesh;
				piece.shadow.GetComponent<Renderer>().enabled = false;

				// Added after the MeshFilter, so Unity sizes the box to the mesh bounds.
				var boxCollider = gameObject.AddComponent<BoxCollider>();
				boxCollider.isTrigger = true;
				piece.colliderCenter = boxCollider.center;
				piece.colliderSize = boxCollider.size;
				// Half the box diagonal: a 1.2 × 0.9 box gives 0.75, squared 0.5625.
				piece.maxRadius = new Vector2( boxCollider.size.x / 2, boxCollider.size.y / 2 ).magnitude;
				piece.sqrMaxRadius = piece.maxRadius * piece.maxRadius;
			}

			// Runs as a second pass because neighbour indices can point at pieces the first loop
			// had not yet created.
			for( int i = 0; i < jigsaw.pieces.Length; i++ ) {

				var maskPiece = jigsaw.mask.pieces[i];
				var piece = jigsaw.pieces[i];

				piece.neighbors = new Piece[maskPiece.neighbors.Length];
				for( int j = 0; j < piece.neighbors.Length; j++ ) {
					piece.neighbors[j] = jigsaw.pieces[maskPiece.neighbors[j]];
				}

				// A piece counts as an edge when it reaches within 12 mask units of the mask
				// border. With mask width 1024 the left limit is -500, so a piece at cx -460 and
				// 90 wide reaches -505 and is an edge.
				var xMin = piece.cx - piece.width / 2 < -maskWidth / 2 + 12;
				var xMax = piece.cx + piece.width / 2 > maskWidth / 2 - 12;
				var yMin = piece.cy - piece.height / 2 < -maskHeight / 2 + 12;
				var yMax = piece.cy + piece.height / 2 > maskHeight / 2 - 12;
				piece.isEdge = xMin || xMax || yMin || yMax;
			}

			// The sorted list starts in index order.
			alreadySorted = new bool[jigsaw.pieces.Length];
			jigsaw.sortedPieces = new LinkedList<Piece>();
			foreach( var piece in jigsaw.pieces ) jigsaw.sortedPieces.AddLast( piece );
			Sort();
		}

		/// <summary>
		/// Needs a prior CreatePieces. Destroying a piece object also removes its slice and shadow
		/// children. Unity carries out Destroy at the end of the frame, while the arrays are
		/// cleared at once.
		/// </summary>
		public void Unload() {
			for( int i = 0; i < jigsaw.pieces.Length; i++ ) UnityEngine.Object.Destroy( jigsaw.pieces[i].gameObject );
			for( int i = 0; i < pieceMaterials.Length; i++ ) {
				UnityEngine.Object.Destroy( pieceMaterials[i] );
				UnityEngine.Object.Destroy( clippedPieceMaterials[i] );
				UnityEngine.Object.Destroy( piecePlacedTransformMaterials[i] );
				UnityEngine.Object.Destroy( piecePlacedMaterials[i] );
				UnityEngine.Object.Destroy( shineMaterials[i] );
			}
			for( int i = 0; i < shadowMaterials.Length; i++ ) {
				UnityEngine.Object.Destroy( shadowMaterials[i] );
			}
			UnityEngine.Object.Destroy( imageMaterial );
			UnityEngine.Object.Destroy( imageMesh );
			UnityEngine.Object.Destroy( borderMaterial );
			UnityEngine.Object.Destroy( borderMesh );
			UnityEngine.Object.Destroy( backgroundMaterial );
			UnityEngine.Object.Destroy( backgroundMesh );
			jigsaw.pieces = null;
			pieceMaterials = null;
			clippedPieceMaterials = null;
			piecePlacedTransformMaterials = null;
			piecePlacedMaterials = null;
			shineMaterials = null;
			shadowMaterials = null;
		}

		public void Sort() {
			// Clears only the first jigsaw.pieces.Length flags of the array sized by CreatePieces.
			Array.Clear( alreadySorted, 0, jigsaw.pieces.Length );
			var z = 0f;
			// Walks the list in order with z falling by PIECES_SORT_STEP per entry. A whole group
			// takes the z of its first member found, so joined pieces stay on one layer.
			foreach( var piece in jigsaw.sortedPieces ) {
				// Pieces at z -0.1 or below keep their z but still use up a step. In the list A,
				// B, C with A and C joined, A and C both get 0, B gets -step, and C's own turn is
				// skipped.
				if( piece.position.z > -0.1f ) {
					var index = piece.index;
					if( !alreadySorted[index] ) {
						piece.connectedPieces.ForEach( ( pc ) => {
							pc.SetZ( z );
							alreadySorted[pc.index] = true;
						} );
					}
				}
				z -= Jigsaw.PIECES_SORT_STEP;
			}
		}

		/// <summary>
		/// Copies the jigsaw's layer so cameras and raycasts treat the new object like the jigsaw.
		/// Shared mesh and material avoid per-object copies. Local scale and rotation are reset
		/// after parenting, and the callers set positions.
		/// </summary>
		private GameObject CreateObject( string name, Mesh mesh, Material material, Transform parent ) {
			var gameObject = new GameObject( name );
			gameObject.layer = jigsaw.gameObject.layer;
			gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
			gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
			var transform = gameObject.transform;
			transform.parent = parent;
			transform.localScale = Vector3.one;
			transform.localEulerAngles = Vector3.zero;
			return gameObject;
		}

		/// <summary>
		/// Builds a quad centred on the board origin at depth z, with 0 to 1 coordinates in every
		/// UV channel set here. Only the mesh is returned, so Unload can destroy it.
		/// </summary>
		private Mesh CreatePlane( string name, float width, float height, float z, Material material ) {
			var halfWidth = width / 2;
			var halfHeight = height / 2;
			var planeMesh = new Mesh() {
				vertices = new[] { new Vector3( -halfWidth, -halfHeight, z ), new Vector3( halfWidth, -halfHeight, z ), new Vector3( halfWidth, halfHeight, z ), new Vector3( -halfWidth, halfHeight, z ) },
				triangles = new[] { 1, 0, 2, 2, 0, 3 }
			};
			var uv = new[] { new Vector2( 0, 0 ), new Vector2( 1, 0 ), new Vector2( 1, 1 ), new Vector2( 0, 1 ) };
			planeMesh.uv2 = planeMesh.uv1 = planeMesh.uv = uv;
			CreateObject( name, planeMesh, material, jigsaw.board );
			return planeMesh;
		}

		/// <summary>
		/// Builds a frame on a 4 × 4 vertex grid that reaches borderWidth outside the image and
		/// edgeWidth inside it. With mask width 1024 that is x 5.17 outside and 5.09 inside a half
		/// width of 5.12.
		/// </summary>
		private Mesh CreateBorder( float z, Material material ) {
			var halfWidth = jigsaw.mask.width / 200f;
			var halfHeight = jigsaw.mask.height / 200f;
			var borderWidth = 0.05f * jigsaw.mask.width / 1024.0f;
			var edgeWidth = 0.03f * jigsaw.mask.width / 1024.0f;
			var borderMesh = new Mesh();
			var vertices = new Vector3[16];
			var uv = new Vector2[16];
			vertices[0] = new Vector3( -halfWidth - borderWidth, -halfHeight - borderWidth, z );
			vertices[1] = new Vector3( -halfWidth + edgeWidth, -halfHeight - borderWidth, z );
			vertices[2] = new Vector3( halfWidth - edgeWidth, -halfHeight - borderWidth, z );
			vertices[3] = new Vector3( halfWidth + borderWidth, -halfHeight - borderWidth, z );
			vertices[4] = new Vector3( -halfWidth - borderWidth, -halfHeight + edgeWidth, z );
			vertices[5] = new Vector3( -halfWidth + edgeWidth, -halfHeight + edgeWidth, z );
			vertices[6] = new Vector3( halfWidth - edgeWidth, -halfHeight + edgeWidth, z );
			vertices[7] = new Vector3( halfWidth + borderWidth, -halfHeight + edgeWidth, z );
			// Outer vertices take uv 0 or 1 and inner ones 0.5, so the texture's corners stay at
			// the frame corners and its middle line stretches along the sides.
			uv[0] = new Vector2( 0, 0 );
			uv[1] = new Vector2( 0.5f, 0 );
			uv[2] = new Vector2( 0.5f, 0 );
			uv[3] = new Vector2( 1, 0 );
			uv[4] = new Vector2( 0, 0.5f );
			uv[5] = new Vector2( 0.5f, 0.5f );
			uv[6] = new Vector2( 0.5f, 0.5f );
			uv[7] = new Vector2( 1, 0.5f );
			// Vertices 8 to 15 mirror 0 to 7 in y and v, so 8 is the top outer row and 12 the top
			// inner row.
			for( int i = 0; i < 8; i++ ) {
				var vertex = vertices[i];
				vertex.y = -vertex.y;
				vertices[i + 8] = vertex;
				var uvi = uv[i];
				uvi.y = 1 - uvi.y;
				uv[i + 8] = uvi;
			}
			var triangles = new int[48];
			var n = 0;
			// Each column builds a bottom quad, a side quad and a top quad. The side quad is
			// skipped for the middle column, leaving the hole over the image: 3 × 12 + 2 × 6 = 48
			// indices.
			for( int i = 0; i < 3; i++ ) {
				triangles[n++] = i + 1;
				triangles[n++] = i + 0;
				triangles[n++] = i + 4;
				triangles[n++] = i + 5;
				triangles[n++] = i + 1;
				triangles[n++] = i + 4;
				if( i != 1 ) {
					triangles[n++] = i + 5;
					triangles[n++] = i + 4;
					triangles[n++] = i + 12;
					triangles[n++] = i + 13;
					triangles[n++] = i + 5;
					triangles[n++] = i + 12;
				}
				triangles[n++] = i + 13;
				triangles[n++] = i + 12;
				triangles[n++] = i + 8;
				triangles[n++] = i + 9;
				triangles[n++] = i + 13;
				triangles[n++] = i + 8;
			}
			borderMesh.vertices = vertices;
			borderMesh.uv = uv;
			borderMesh.triangles = triangles;
			CreateObject( "border", borderMesh, material, jigsaw.board );
			return borderMesh;
		}
	}
}
