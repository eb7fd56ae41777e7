// Stand-in for Unity's renderers, materials, property blocks, shaders, textures, sprites and LOD
// groups (not the real engine): the members src/ calls, plus the few a caller needs to set them up.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private MaterialPropertyBlock _block;
		private Dictionary<int, MaterialPropertyBlock> _slotBlocks = new Dictionary<int, MaterialPropertyBlock>();

		/// <summary>Property blocks are not serialized, so a copy starts without any.</summary>
		internal void ForgetPropertyBlocks()
		{
			_block = null;
			_slotBlocks = new Dictionary<int, MaterialPropertyBlock>();
		}

		public Material[] sharedMaterials { get; set; } = Array.Empty<Material>();

		/// <summary>Copies the whole-renderer block into properties (empty when none is set).</summary>
		public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyFrom(_block);

		public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => properties.CopyFrom(_slotBlocks.GetValueOrDefault(materialIndex));

		/// <summary>Keeps a copy of properties for the whole renderer; null removes it.</summary>
		public void SetPropertyBlock(MaterialPropertyBlock properties) => _block = Copy(properties);

		public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => _slotBlocks[materialIndex] = Copy(properties);

		private static MaterialPropertyBlock Copy(MaterialPropertyBlock properties)
		{
			if (properties == null)
			{
				return null;
			}
			var copy = new MaterialPropertyBlock();
			copy.CopyFrom(properties);
			return copy;
		}
	}

	/// <summary>Shader property values by name; a colour is kept as the vector of its channels.</summary>
	public class MaterialPropertyBlock
	{
		internal readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public bool isEmpty => _values.Count == 0;

		public void Clear() => _values.Clear();

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			_values.Clear();
			if (other != null)
			{
				foreach (KeyValuePair<string, object> pair in other._values)
				{
					_values[pair.Key] = pair.Value;
				}
			}
		}

		public void SetColor(string name, Color value) => _values[name] = (Vector4)value;
		public void SetFloat(string name, float value) => _values[name] = value;
		public void SetVector(string name, Vector4 value) => _values[name] = value;
		public void SetTexture(string name, Texture value) => _values[name] = value;

		public Color GetColor(string name) => GetVector(name);
		public float GetFloat(string name) => _values.GetValueOrDefault(name) is float value ? value : 0f;
		public Vector4 GetVector(string name) => _values.GetValueOrDefault(name) is Vector4 value ? value : default;
		public Texture GetTexture(string name) => _values.GetValueOrDefault(name) as Texture;
	}

	/// <summary>A material has the properties that have been set on it.</summary>
	public class Material : Object
	{
		private readonly MaterialPropertyBlock _properties = new MaterialPropertyBlock();

		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public bool HasProperty(string name) => _properties._values.ContainsKey(name);

		public void SetColor(string name, Color value) => _properties.SetColor(name, value);
		public void SetFloat(string name, float value) => _properties.SetFloat(name, value);
		public void SetVector(string name, Vector4 value) => _properties.SetVector(name, value);
		public void SetTexture(string name, Texture value) => _properties.SetTexture(name, value);

		public Color GetColor(string name) => _properties.GetColor(name);
		public float GetFloat(string name) => _properties.GetFloat(name);
		public Vector4 GetVector(string name) => _properties.GetVector(name);
		public Texture GetTexture(string name) => _properties.GetTexture(name);
	}

	public class Shader : Object
	{
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }

		protected Texture()
		{
		}
	}

	public enum TextureFormat
	{
		RGBA32 = 4
	}

	/// <summary>Pixels are kept in memory, four bytes each (RGBA32), all zero when made.</summary>
	public class Texture2D : Texture
	{
		/// <summary>A 4x4 texture whose pixels are all zero.</summary>
		public static Texture2D blackTexture { get; } = new Texture2D(4, 4, TextureFormat.RGBA32, false);

		private readonly byte[] _data;

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			_data = new byte[width * height * 4];
		}

		/// <summary>Copies the pixel bytes in; data shorter than the texture throws.</summary>
		public void LoadRawTextureData(byte[] data) => Array.Copy(data, _data, _data.Length);

		/// <summary>Uploads to the GPU in Unity; there is no GPU copy here, so nothing is left to do.</summary>
		public void Apply()
		{
		}

		public byte[] GetRawTextureData() => (byte[])_data.Clone();
	}

	public class Sprite : Object
	{
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;

		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
		{
			this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
			this.renderers = renderers;
		}
	}

	public class LODGroup : Component
	{
		private LOD[] _lods = Array.Empty<LOD>();

		public LOD[] GetLODs() => (LOD[])_lods.Clone();

		public void SetLODs(LOD[] lods) => _lods = (LOD[])lods.Clone();
	}

	// Named by src/'s IQualitySettings only; src/ uses none of their values.
	public enum ShadowQuality { }
	public enum ShadowResolution { }
	public enum ShadowProjection { }
	public enum ShadowmaskMode { }
	public enum SkinWeights { }
	public enum AnisotropicFiltering { }
}
