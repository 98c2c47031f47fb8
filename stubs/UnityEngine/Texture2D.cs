// Stand-in for UnityEngine.Texture2D: a blank texture of a size that keeps the pixels set on it and the image bytes loaded.
using System;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		TextureFormat m_format;
		Color32[] m_pixels;
		byte[] m_image;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			m_format = format;
		}

		Color32[] Pixels
		{
			get
			{
				int n = Math.Max(0, m_width * m_height);
				if (m_pixels == null || m_pixels.Length != n) {
					m_pixels = new Color32[n];
				}
				return m_pixels;
			}
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_width && y < m_height) {
				Pixels[y * m_width + x] = color;
			}
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])Pixels.Clone();
		}

		public Color32[] GetPixels32(int miplevel)
		{
			return GetPixels32();
		}

		// Reads the screen; nothing is drawn here, so the pixels stay as they are.
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		// Keeps the bytes and takes a PNG's size from its header (IHDR); the pixels are not decoded.
		public bool LoadImage(byte[] data)
		{
			m_image = data;
			if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') {
				m_width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				m_height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
			return true;
		}
	}
}
