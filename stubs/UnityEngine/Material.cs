// Stand-in for UnityEngine.Material: holds its shader, colour and main texture; other shader values are ignored.
using System;

namespace UnityEngine
{
	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "Material";
		}

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			name = source.name;
		}

		// No shader here declares properties.
		public bool HasProperty(string propertyName)
		{
			return false;
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
		}
	}
}
