/*
 * Shows a number as text and as a bar: the first num bar sprites are shown, the rest hidden, and
 * each shown sprite's style depends on the value.
 */
using UnityEngine;

public class CardNum : MonoBehaviour
{
	public UILabel m_degittext;

	public UISprite[] m_barErements;

	private static int m_sprite1barErementMax = 7;

	private static int m_sprite2barErementMax = 8;

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Values up to 7 give "speed_parts", 8 gives "speed_parts2", and anything higher gives an
	/// empty name.
	/// </summary>
	public static string GetBarErementBySpeed(int spd)
	{
		if (spd <= m_sprite1barErementMax)
		{
			return "speed_parts";
		}
		if (spd <= m_sprite2barErementMax)
		{
			return "speed_parts2";
		}
		return string.Empty;
	}

	public void Init(string spritename, int num)
	{
		if (m_degittext != null)
		{
			m_degittext.text = string.Empty + num;
		}
		if (m_barErements.Length <= 0)
		{
			return;
		}
		for (int i = 0; i < m_barErements.Length; i++)
		{
			if (i < num)
			{
				m_barErements[i].enabled = true;
				m_barErements[i].spriteName = GetBarErementBySpeed(num);
			}
			else
			{
				m_barErements[i].enabled = false;
			}
		}
	}
}
