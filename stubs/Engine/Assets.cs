// Stand-in for Unity's assets (Unity is not here): textures, sprites, materials, shaders, audio clips and asset bundles are plain named objects (the art is missing).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class Sprite : Object { }

	public class Shader : Object { }

	public class AudioClip : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; offsets.TryGetValue(propertyName, out v); return v; }
	}

	/// <summary>A downloaded bundle; its assets are the scripts' materials, blank like the rest of the art.</summary>
	public class AssetBundle : Object
	{
		public Object LoadAsset(string name) { return new Material { name = name, mainTexture = new Texture2D { name = name } }; }
	}
}
