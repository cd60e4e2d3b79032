/*
 * Shows the marquee rectangle as a reversible frame on the screen, drawn as soon as the Box is
 * built.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PolyImageProNet
{
	/// <summary>
	/// This class creates the marquee tool.
	/// </summary>
	class Box
	{
		Rectangle m_Boundary;

		public Box(Rectangle boundary)
		{
			m_Boundary = boundary;

			draw();
		}

        public Rectangle boundary()
        {
            return m_Boundary;
        }

		public void move (Rectangle boundary)
		{
			if (boundary != m_Boundary)
			{
				// Drawing the old bounds a second time erases that frame before the new one is
				// drawn.
				draw();
				m_Boundary = boundary;
				draw();
			}
		}

		public void draw()
		{
			Color color = Color.FromArgb(0, 0, 0);
            ControlPaint.DrawReversibleFrame(m_Boundary, color, FrameStyle.Thick); 
		}
	}
}
