/*
 * Builds a fixed 128-entry color cycle that fades blue to red, red to green, and green back to
 * blue in steps of 6, then hands out one color per call to color(), wrapping back to the first
 * entry after the last.
 */
using System;
using System.Drawing;

namespace PolyImageProNet
{
	/// <summary>
	/// Creates an array of colors used to create a steady color change for the marquee tool.
	/// </summary>

	class AreaPenColor
	{
		private Byte m_Index;
		private Color[] m_Colors = new Color[128];

		public AreaPenColor()
		{
			Byte red = 0;
			Byte green = 0;
			Byte blue = 246;

			for (int i = 0; i < 42; i++)
			{
				m_Colors[i] = Color.FromArgb(red, 0, blue);
				red += 6;
				blue -= 6;
			}

			for (int i = 0; i < 42; i++)
			{
				red -= 6;
				green += 6;
				m_Colors[i+42] = Color.FromArgb(red, green, 0);
			}

			for (int i = 0; i < 42; i++)
			{
				blue += 6;
				green -= 6;
				m_Colors[i+84] = Color.FromArgb(0, green, blue);
			}

			// Three ramps of 42 fill only slots 0 to 125, so the last two slots repeat entry 125.
			m_Colors[126] = m_Colors[125];
			m_Colors[127] = m_Colors[125];

			m_Index = 0;
		}

		public Color color()
		{
			Color retval = m_Colors[m_Index];

			if (m_Index == m_Colors.GetUpperBound (0))
			{
				m_Index = 0;
			}
			else
				m_Index++;

			return retval;
		}
	}
}
