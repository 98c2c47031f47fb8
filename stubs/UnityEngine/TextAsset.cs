// Stand-in for UnityEngine.TextAsset: text or bytes from an asset (the bytes that were downloaded, or none).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes;

		public TextAsset() : this("", new byte[0])
		{
		}

		public TextAsset(string text) : this("", Encoding.UTF8.GetBytes(text))
		{
		}

		internal TextAsset(string name, byte[] bytes)
		{
			m_name = name;
			m_bytes = bytes ?? new byte[0];
		}

		public byte[] bytes { get { return m_bytes; } }
		public string text
		{
			get
			{
				int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
			}
		}
	}
}
