/*
 * Serializable asset that describes a cut puzzle: its grid size, each piece's geometry, UVs,
 * neighbor indices and opacity bits, and the atlas, bumpmap, shadow and mask textures that pieces
 * reference by index.
 */
using System;
using UnityEngine;

[Serializable]
public class JigsawMaskPiece {
	public int dupIndex = -1;
	
	public int index;
	public int x, y;
	public int w, h;
	public int cx, cy;
	public int[] neighbors;
	public int atlasIndex;
	public int shadowIndex;
	public Vector2[] uv;
	public Vector2[] uv1;
	public Vector2[] shadowUv;
	public Vector3[] vertices;
	public Vector3[] shadowVertices;
	public int[] triangles;
	public Color32 color;
	public byte[] opaqueData;
}

[Serializable]
public class JigsawMask : ScriptableObject {
	public int width, height;
	public JigsawMaskPiece[] pieces;
	public Texture2D[] atlasTextures;
	public Texture2D[] bumpmapTextures;
	public Texture2D[] shadowTextures;
	public Texture2D maskTexture;
}
