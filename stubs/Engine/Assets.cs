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

	/// <summary>A downloaded bundle. Its file is plain text, one asset a line: the material's name, a tab, the
	/// name of its texture (the art itself is missing).</summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, string> textures = new Dictionary<string, string>();

		internal AssetBundle(string manifest)
		{
			foreach (var line in manifest.Split('\n'))
			{
				var cells = line.Trim().Split('\t');
				if (cells.Length == 2) textures[cells[0]] = cells[1];
			}
		}

		/// <summary>A new material with its texture, or null when the bundle has no asset of that name.</summary>
		public Object LoadAsset(string name)
		{
			string texture;
			return textures.TryGetValue(name, out texture) ? new Material { name = name, mainTexture = new Texture2D { name = texture } } : null;
		}

		public void Unload(bool unloadAllLoadedObjects) { textures.Clear(); }
	}
}
