/*
 * A Windows Forms control that shows the image held in its own PolyImagePro. The image is either
 * auto-scaled to fit or drawn at a fixed scale with scroll bars, and the user can drag out or
 * reshape a rectangular selection. Events from PolyImagePro feed loadComplete, imageChanged and
 * opRectChanged, which reset the origin, rebuild the scroll bars and repaint. OnPaint passes the
 * device context and all display options to drawImage, which writes back m_Offset and
 * m_ActualScale, and the coordinate converters depend on those values from the last draw. Mouse
 * input runs a small state machine from Idle through StartSelected to Selecting or ModifyingBox
 * and back to Idle, with a rubber-band Box in screen coordinates, and the result is stored through
 * setOpRectangle on mouse-up.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
namespace PolyImageProNet
{
	public class PolyImageBox : System.Windows.Forms.Control
	{

		/// <summary>
		/// Subscribers of these three events get the original button, clicks and delta, with X and
		/// Y replaced by image pixel coordinates; they are raised only while the pointer maps
		/// inside the image.
		/// </summary>
		public delegate void MouseDownEvent(MouseEventArgs e);
		public event MouseDownEvent eMouseDown;

		public delegate void MouseMoveEvent(MouseEventArgs e);
		public event MouseMoveEvent eMouseMove;

		public delegate void MouseUpEvent(MouseEventArgs e);
		public event MouseUpEvent eMouseUp;

		/// <summary>
		/// Of these values, the code here tests only AreaSelectFunction and FreehandSelectFunction,
		/// which let a left-button drag start a rubber band.
		/// </summary>
		public enum MouseFunctionType
		{
			NoMouseFunction,
			AreaSelectFunction,
			PanningFunction,
			ZoomingFunction,
			FreehandSelectFunction
		};

		/// <summary>
		/// With openWithTransition set, this turns on auto-scaling directly, not through the
		/// property, so resetDisplayInfo is not run here, and it arms a one-shot transition for the
		/// next OnPaint. It then returns the origin to the top-left and clears the selection before
		/// imageChanged rebuilds the scroll bars.
		/// </summary>
		void loadComplete(bool success)
		{
			if (m_OpenWithTransition)
			{
				m_AutoScale = true;
				m_TransitionArmed = true;
			}
			m_Origin.X = 0;
			m_Origin.Y = 0;

			// A selection whose X is -1 means "none"; validOpRect only tests X >= 0.
			m_OpRect = new Rectangle(-1, -1, 0, 0);

			imageChanged();
		}

		/// <summary>
		/// When image info can be read, an origin beyond the new image is reset, e.g. origin
		/// (900,0) on an image 800 wide becomes (0,0), and both bar ranges are rebuilt.
		/// setScrollBarStates runs even when no image info is available; in that case it hides both
		/// bars.
		/// </summary>
		void imageChanged()
		{
			ImageInfo info;
			bool res = PIP.getImageInfo(out info);
			if (res)
			{
				if (m_Origin.X >= info.width || m_Origin.Y >= info.height)
				{
					m_Origin.X = 0;
					m_Origin.Y = 0;
				}
				setBarRange(hScrollBar, info.width, ClientRectangle.Width);
				setBarRange(vScrollBar, info.height, ClientRectangle.Height);
			}
			setScrollBarStates();
			Invalidate();
		}

		/// <summary>
		/// A valid selection starts the 50 ms timer that keeps redrawing its outline. A cleared one
		/// stops the timer and invalidates so the old outline is painted over.
		/// </summary>
		void opRectChanged(Rectangle rect)
		{
			m_OpRect = rect;
			if (rect.X >= 0)
			{
				m_AreaTimer.Start();
			}
			else
			{
				m_AreaTimer.Stop();
				Invalidate();
			}
		}

		/// <summary>
		/// Loading or editing through this object reaches the control only through the events wired
		/// in the constructor.
		/// </summary>
		public PolyImagePro PIP
		{
			get { return m_P; }
		}

		[Category("Appearance"), Bindable(true), Description("Specifies the style of the three-dimensional border."),
		DefaultValue(Border3DStyle.Flat)]
		public Border3DStyle BorderStyle
		{
			get { return m_BorderStyle; }
			set
			{
				if (m_BorderStyle != value)
				{
					m_BorderStyle = value;
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// Like fullyEraseBackground, effectSpeed and effect, this value is only stored and handed
		/// to drawImage on later draws; setting it does not repaint.
		/// </summary>
		[Category("Image Display Options"), Bindable(true), Description("True if an existing image is to be dissolved during a transition effect."),
		DefaultValue(false)]

		public bool dissolve
		{
			get { return m_Dissolve; }
			set { m_Dissolve = value; }
		}

		[Category("Image Display Options"), Bindable(true), Description("True if the image window is to be completely erased during a transition effect."),
		DefaultValue(false)]

		public bool fullyEraseBackground
		{
			get { return m_FullyEraseBackground; }
			set { m_FullyEraseBackground = value; }
		}

		/// <summary>
		/// The offset that drawImage writes back reflects centering, so the coordinate conversions
		/// pick it up after the next paint.
		/// </summary>
		[Category("Image Display Options"), Bindable(true), Description("True if the image window is to be centered."),
		DefaultValue(false)]

		public bool centerImage
		{
			get { return m_CenterImage; }
			set
			{
				m_CenterImage = value;
				Invalidate();
			}
		}

		[Category("Image Display Options"), Bindable(true), Description("Transition effect speed. 1 is fastest, 100 is slowest."),
		DefaultValue(50)]
		public int effectSpeed
		{
			get { return m_EffectSpeed; }
			set { m_EffectSpeed = value; }
		}
		/// <summary>
		/// Read only in loadComplete, so it affects the next completed load, not the image already
		/// shown.
		/// </summary>
		[Category("Image Display Options"), Bindable(true), Description("Transition effect used for display after load."),
		DefaultValue(false)]
		public bool openWithTransition
		{
			get { return m_OpenWithTransition; }
			set { m_OpenWithTransition = value; }
		}
		[Category("Image Display Options"), Bindable(true), Description("The transition effect used for display after load."),
		DefaultValue(TransitionEffectType.RandomEffect)]
		public TransitionEffectType effect
		{
			get { return m_Effect; }
			set { m_Effect = value; }
		}
		/// <summary>
		/// Written by each drawImage call in OnPaint and loadNextAnimatedGIFPage.
		/// </summary>
		[Browsable(false), Description("Offset to upper left corner of displayed image. Zero if image is not centered.")]
		public Point offset
		{
			get { return m_Offset; }
		}
		[Browsable(false), Description("Scale factor for displayed image. (Calculated if autoScaleDisplay is true.)")]
		public double actualScale
		{
			get { return m_ActualScale; }
		}
		/// <summary>
		/// A change discards PolyImagePro's display info and reruns imageChanged; while
		/// auto-scaling, setScrollBarStates keeps both bars hidden.
		/// </summary>
		[Category("Image Display Options"), Bindable(true), Description("Auto scale the image to fit the display window."),
		DefaultValue(true)]
		public bool autoScaleDisplay
		{
			get { return m_AutoScale; }
			set
			{
				bool update = (value != m_AutoScale);
				m_AutoScale = value;
				if (update) resetDisplayInfo();
			}
		}
		/// <summary>
		/// A change while auto-scaling is stored but not applied. With auto-scaling off it rebuilds
		/// the display info and the scroll ranges, since both depend on the scale.
		/// </summary>
		[Category("Image Display Options"), Bindable(true), Description("The scale to use during image display."),
		DefaultValue(1.0)]
		public double displayScale
		{
			get { return m_Scale; }
			set
			{
				bool update = (value != m_Scale);
				m_Scale = value;
				if (update && !m_AutoScale) resetDisplayInfo();
			}
		}
		/// <summary>
		/// Only repaints while auto-scaling, the only mode in which the limit is passed on to have
		/// an effect.
		/// </summary>
		[Category("Image Display Options"), Bindable(true), Description("The limit to use when expanding small images to fit the display."),
		DefaultValue(1.0)]
		public double expansionLimit
		{
			get { return m_ExpansionLimit; }
			set
			{
				bool update = (value != m_ExpansionLimit);
				m_ExpansionLimit = value;
				if (update && m_AutoScale) Invalidate();
			}
		}
		/// <summary>
		/// A new value is pushed to PolyImageProDLL as the processing gamma, as the constructor
		/// does with the default, and is also passed to drawImage on each paint.
		/// </summary>
		[Category("Image Display Options"), Bindable(true), Description("The gamma factor to apply during image display."),
		DefaultValue(2.2)]
		public double gamma
		{
			get { return m_Gamma; }
			set
			{
				bool update = (value != m_Gamma);
				m_Gamma = value;
				if (update)
				{
					PolyImageProDLL.cSetProcessingGamma(value);
					Invalidate();
				}
			}
		}
		[Category("Image Display Options"), Bindable(true), Description("Show image transparencies during display."),
		DefaultValue(true)]
		public bool showTransparency
		{
			get { return m_ShowTransparency; }
			set
			{
				bool update = (value != m_ShowTransparency);
				m_ShowTransparency = value;
				if (update)
					Invalidate();
			}
		}
		[Category("Image Display Options"), Bindable(true), Description("The image resampling method to use during display."),
		DefaultValue(ResampleType.NearestNeighbor)]
		public ResampleType resampleType
		{
			get { return m_ResampleType; }
			set
			{
				bool update = (value != m_ResampleType);
				m_ResampleType = value;
				if (update)
					Invalidate();
			}
		}
		/// <summary>
		/// While auto-scaling, the value is stored with no repaint. Otherwise Refresh paints at
		/// once with m_Scrolling set, which skips the border, and then the visible bars are moved
		/// to match. X and Y must lie within the bar ranges from setBarRange, or the Value
		/// assignment throws.
		/// </summary>
		[Browsable(false), Description("The offset in image pixels of the top left corner of the displayed image.")]
		public Point origin
		{
			get { return m_Origin; }
			set
			{
				bool changed = (value != m_Origin);
				m_Origin = value;
				if (changed && !m_AutoScale)
				{
					m_Scrolling = true;
					Refresh();
					if (hScrollBar.Visible)
					{
						hScrollBar.Value = m_Origin.X;
					}
					if (vScrollBar.Visible)
					{
						vScrollBar.Value = m_Origin.Y;
					}
					m_Scrolling = false;
				}
			}
		}
		[Browsable(false), Description("True if the image has a valid selection rectangle.")]
		public bool validOpRect
		{
			get { return (m_OpRect.X >= 0); }
		}


		#region private data

		/// <summary>
		/// Checked when a left-button drag moves, in handleMouseMoveStart and
		/// handleMouseMoveSelecting.
		/// </summary>
		public MouseFunctionType MouseFunction = MouseFunctionType.PanningFunction;

		/// <summary>
		/// Owned by this control and disposed in Dispose.
		/// </summary>
		PolyImagePro m_P = new PolyImagePro();

		
		

		/// <summary>
		/// m_Origin is the image pixel drawn at the top-left when not auto-scaling; m_Offset is the
		/// client position of the drawn image as returned by drawImage.
		/// </summary>
		Point m_Origin = new Point(0, 0);
		Point m_Offset = new Point(0, 0);

		bool m_AutoScale = true;
		bool m_Dissolve = false;
		bool m_FullyEraseBackground = false;
		int m_EffectSpeed = 50;
		bool m_CenterImage = false;
		double m_ActualScale = 1.0;
		double m_Scale = 1.0;
		double m_ExpansionLimit = 1.0;
		double m_Gamma = 2.2;
		bool m_ShowTransparency = true;
		ResampleType m_ResampleType = ResampleType.NearestNeighbor;
		bool m_OpenWithTransition = false;
		/// <summary>
		/// Set by loadComplete and cleared right after the next drawImage in OnPaint, so an effect
		/// plays once per load.
		/// </summary>
		bool m_TransitionArmed = false;
		TransitionEffectType m_Effect = TransitionEffectType.RandomEffect ;
		Border3DStyle m_BorderStyle = Border3DStyle.Flat;




		VScrollBar vScrollBar = new VScrollBar();
		HScrollBar hScrollBar = new HScrollBar();
		/// <summary>
		/// Selection in image pixel coordinates, copied from PolyImagePro by opRectChanged.
		/// </summary>
		Rectangle m_OpRect = new Rectangle(-1, -1, 0, 0);

		/// <summary>
		/// drawArea asks m_PenColor for a color on each timer tick.
		/// </summary>
		AreaPenColor m_PenColor = new AreaPenColor();
		Timer m_AreaTimer = new Timer();

		/// <summary>
		/// m_SelectionOrigin is the mouse-down point in client coordinates, m_SelectingBox the
		/// rubber band in screen coordinates, and m_PreviousOpRect the selection in client
		/// coordinates at mouse-down, which resizing and moving start from.
		/// </summary>
		Point	   m_SelectionOrigin;
		Box		   m_SelectingBox;
		Rectangle  m_PreviousOpRect;
		/// <summary>
		/// NoSpot is returned when there is no selection or the point is outside it and its
		/// handles.
		/// </summary>
		enum SizingSpotType
		{
			TopLeft,	TopMid,	TopRight,
			LeftMid,	RightMid,
			BotLeft,	BotMid,	BotRight,
			InsideBox,	NoSpot
		};
		SizingSpotType m_BoxAnchor;
		enum DrawingState
		{
			Idle,
			StartSelected,
			Selecting,
			ModifyingBox
		};
		DrawingState  m_DrawingState = DrawingState.Idle;

		/// <summary>
		/// True while the origin is being changed by scrolling, which suppresses the border in
		/// OnPaint; EndScroll and the origin setter clear it.
		/// </summary>
		bool   m_Scrolling = false;
		#endregion


		#region Constructor, Destructor

		/// <summary>
		/// Both bars are docked and hidden until setScrollBarStates decides they are needed. The
		/// PolyImagePro events are wired here, so every image change reaches this control.
		/// </summary>
		public PolyImageBox()
			: base()
		{
			vScrollBar.Dock = DockStyle.Right;
			vScrollBar.Visible = false;
			Controls.Add(vScrollBar);
			hScrollBar.Dock = DockStyle.Bottom;
			hScrollBar.Visible = false;
			Controls.Add(hScrollBar);

			vScrollBar.Scroll += new ScrollEventHandler(OnVScroll);
			hScrollBar.Scroll += new ScrollEventHandler(OnHScroll);

			m_P.LoadComplete += new PolyImagePro.LoadCompleteEvent(loadComplete);
			m_P.ImageChanged += new PolyImagePro.ImageChangedEvent(imageChanged);
			m_P.OpRectangleChanged += new PolyImagePro.OpRectangleEvent(opRectChanged);
			m_AreaTimer.Tick += new EventHandler(OnTimer);
			m_AreaTimer.Interval = 50;

			PolyImageProDLL.cSetProcessingGamma(m_Gamma);
		}
		~PolyImageBox()
		{
			Dispose(false);
		}


		#endregion

		#region Public Methods

		public void copyFrom(PolyImageBox box)
		{
			// This works on a copy of the other box's image, kept in this box's own PolyImagePro so
			// that its events stay subscribed, and the selection of the copy is cleared.
			m_P.copyFrom(box.m_P);
			m_P.setOpRectangle(new Rectangle(-1,-1,0,0));
			Invalidate();
		}
		/// <summary>
		/// Draws the next frame at once through CreateGraphics instead of invalidating, never with
		/// a transition, and updates m_Offset and m_ActualScale like a paint. The HDC is released
		/// before the Graphics is disposed, even on an exception.
		/// </summary>
		public void loadNextAnimatedGIFPage()
		{
			if(m_P.loadNextAnimatedGIFPage(BackColor)) 
			{
				Rectangle cliparea = clientArea();

				Graphics g = CreateGraphics();
				IntPtr hDC = g.GetHdc();
				try
				{
					m_P.drawImage(hDC, cliparea, BackColor,
							m_AutoScale, m_Scale, m_ExpansionLimit,
							m_ResampleType, m_Gamma, m_ShowTransparency, m_CenterImage,
							m_Origin,out m_Offset, out m_ActualScale,
							false, m_Effect, m_EffectSpeed, m_Dissolve, m_FullyEraseBackground);
				}
				finally
				{
					g.ReleaseHdc(hDC);
					g.Dispose();
				}
			}
		}
		#endregion


		#region Event Handlers

		/// <summary>
		/// sizingSpot is evaluated before the selection is cleared, because it needs a valid
		/// selection to find a handle. The selection is saved in client coordinates and cleared,
		/// and Update makes any pending repaint happen before a rubber band is drawn. If there was
		/// no selection, the anchor is NoSpot, so the stale m_PreviousOpRect is never used.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			if (e.Button == MouseButtons.Left)
			{
				//if start dragging inside selected area, do rubber band selection
				m_SelectionOrigin = new Point(e.X, e.Y);

				// check whether the selection operation starts inside
				// the selected rectangle
				m_BoxAnchor = sizingSpot(m_SelectionOrigin);

				if (validOpRect)
				{
					m_PreviousOpRect = image2Client(m_OpRect);
					m_P.setOpRectangle(new Rectangle(-1, -1,0, 0));
					Update();
				}
				//use Capture with mouse events to select an area as it can be outside the client rectangle.
				if (m_BoxAnchor == SizingSpotType.NoSpot)
				{
					//initialized further down after we see if there is movement (to define an area)
					//and setting out bounds
					m_DrawingState = DrawingState.StartSelected;
				}
				else
				{
					m_SelectingBox = new Box(RectangleToScreen(m_PreviousOpRect));
					m_DrawingState = DrawingState.ModifyingBox;
				}
			}

			// Subscribers are notified for every button, not just the left one.
			Point pixel = getMousePoint(e);
			if (pixel.X >= 0 && pixel.Y >= 0)
			{
				// Fire any MouseDown Subscriber events
				if (eMouseDown != null)
					eMouseDown(new MouseEventArgs(e.Button, e.Clicks, pixel.X, pixel.Y, e.Delta));
			}
		}

		/// <summary>
		/// Only the Idle state updates the cursor; during a drag the cursor stays as it was.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			switch(m_DrawingState)
			{
			case DrawingState.ModifyingBox:
				handleMouseMoveModifying(e);
				break;
			case DrawingState.StartSelected:
				handleMouseMoveStart(e);
				break;
			case DrawingState.Selecting: //actively selecting
				handleMouseMoveSelecting(e);
				break;
			default:
				updateCursor(e);
				break;
			}

			Point pixel = getMousePoint(e);
			if (pixel.X >= 0 && pixel.Y >= 0)
			{
				// Fire Subscriber events
				if (eMouseMove != null)
					eMouseMove(new MouseEventArgs(e.Button, e.Clicks, pixel.X, pixel.Y, e.Delta));
			}
		}

		/// <summary>
		/// Returns (-1,-1) when no image is loaded or the point falls outside it. For example, with
		/// scale 0.5, offset (10,10), origin (0,0) and a 400x300 image, client (110,60) gives
		/// ((110-10)/0.5, (60-10)/0.5) = (200,100).
		/// </summary>
		private Point getMousePoint(MouseEventArgs e)
		{
			ImageInfo info;
			Point mousePoint = new Point(-1, -1);
			bool res = PIP.getImageInfo(out info);
			if (res)
			{
				Point cpt = client2Image(new Point(e.X,e.Y));
				Rectangle irect = new Rectangle(0,0,(int)info.width,(int)info.height);
				if (irect.Contains(cpt))
				{
				    mousePoint = cpt;
				}
			}
			return mousePoint;
		}

		/// <summary>
		/// A click without enough movement leaves StartSelected and returns to Idle; the selection
		/// cleared at mouse-down stays cleared. A finished drag releases capture and maps the box
		/// from screen to client to image coordinates.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);

			ImageInfo info;
			switch(m_DrawingState)
			{
			case DrawingState.StartSelected:
				//clear area coordinates
				m_DrawingState = DrawingState.Idle;
				//we stop here only when there isn't a previous area available and the
				//the user hasn't retraced an area
				break;
			case DrawingState.Selecting: //actively selecting
			case DrawingState.ModifyingBox:
				m_SelectingBox.draw();
				Capture = false;
				m_DrawingState = DrawingState.Idle;

				if (PIP.getImageInfo(out info))
				{
					Rectangle rect = client2Image(RectangleToClient(m_SelectingBox.boundary()));

					// Dragging up or left, or pulling an edge past the opposite one, gives a
					// negative size. For example, X 100 and Width -40 become X 60 and Width 40.
					if (rect.Width < 0)
					{
						rect.Width = -rect.Width;
						rect.X = rect.X - rect.Width;
					}
					if (rect.Height < 0)
					{
						rect.Height = -rect.Height;
						rect.Y = rect.Y - rect.Height;
					}

					// Clips to the image; on a 400x300 image, (350,-20,100,50) becomes
					// (350,0,50,30). An empty result sets no selection.
					rect.Intersect(Rectangle.FromLTRB(0, 0, (int)info.width, (int)info.height));
					if (!rect.IsEmpty)
					{
						PIP.setOpRectangle(rect);
					}
					//else area has no size or outside image
					//previous area should have been cleared

				}
				break;
			}

			Point pixel = getMousePoint(e);
			if (pixel.X >= 0 && pixel.Y >= 0)
			{
				// Fire any MouseUp Subscriber events
				if (eMouseUp != null)
					eMouseUp(new MouseEventArgs(e.Button, e.Clicks, pixel.X, pixel.Y, e.Delta));
			}
		}

		/// <summary>
		/// The border is skipped while scrolling or during a transition. drawImage gets the armed
		/// flag, which is cleared afterward so the effect plays once, and it returns the offset and
		/// actual scale that the coordinate converters rely on.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			// Redraw image and op area
			Rectangle cliparea = clientArea();
			bool drawn;
			Point drawOrigin;

			if (m_AutoScale)
			{
				drawOrigin = new Point(0, 0);
			}
			else
			{
				drawOrigin = m_Origin;
			}
			if (!m_Scrolling && !m_TransitionArmed)
				ControlPaint.DrawBorder3D(pe.Graphics, ClientRectangle, m_BorderStyle,
						Border3DSide.All);

			IntPtr hDC = pe.Graphics.GetHdc();
			drawn = m_P.drawImage(hDC, cliparea, BackColor,
					m_AutoScale, m_Scale, m_ExpansionLimit,
					m_ResampleType, m_Gamma, m_ShowTransparency, m_CenterImage,
					m_Origin,out m_Offset, out m_ActualScale,
					m_TransitionArmed, m_Effect, m_EffectSpeed, m_Dissolve, m_FullyEraseBackground);
			m_TransitionArmed = false;
			pe.Graphics.ReleaseHdc(hDC);
			
		}

		/// <summary>
		/// Resizing changes the visible span, so scroll bar visibility, ranges and display info are
		/// rebuilt.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			resetDisplayInfo();
		}
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// This prevents flashing and it is handled in OnPaint
		}

		/// <summary>
		/// EndScroll only clears m_Scrolling and leaves the origin alone, so it causes no repaint;
		/// First and Last also make no change.
		/// </summary>
		private void OnVScroll(Object sender, ScrollEventArgs e)
		{
			ImageInfo info;
			int newOrigin;
			bool res = PIP.getImageInfo(out info);

			if (res)
			{
				newOrigin = m_Origin.Y;
				switch (e.Type)
				{
					case ScrollEventType.LargeDecrement:
						newOrigin -= vScrollBar.LargeChange;
						break;
					case ScrollEventType.LargeIncrement:
						newOrigin += vScrollBar.LargeChange;
						break;
					case ScrollEventType.SmallDecrement:
						newOrigin -= vScrollBar.SmallChange;
						break;
					case ScrollEventType.SmallIncrement:
						newOrigin += vScrollBar.SmallChange;
						break;
					case ScrollEventType.EndScroll:
						m_Scrolling = false;
						break;
					case ScrollEventType.First:
						break;
					case ScrollEventType.Last:
						break;
					case ScrollEventType.ThumbPosition:
					case ScrollEventType.ThumbTrack:
						newOrigin = vScrollBar.Value;
						break;
				}

				// A new origin below 0 becomes 0, and one past height is ignored. When the visible
				// span would run past the bottom, the origin is pulled back so the last rows fill the
				// view. For example, with height 1000, a view of 300 pixels at scale 1 and newOrigin
				// 800, it becomes 700.
				newOrigin = Math.Max(newOrigin, 0);
				if(newOrigin != m_Origin.Y && newOrigin <= (int)info.height)
				{
					Rectangle op = clientArea();
					// The view height in image rows uses m_Scale, which matches what is drawn
					// because the bars are only shown when auto-scaling is off.
					int height = (int)(op.Height / m_Scale);
					int extent = newOrigin + height;
					if(extent > (int)info.height)
					{
						newOrigin = (int)info.height - height;
						vScrollBar.Value = newOrigin;
					}
					m_Origin.Y = newOrigin;
					m_Scrolling = true;
					Invalidate();
				}
			}
		}

		// Drags the image's Horizontal Origin -- the left most image pixel displayed.
		private void OnHScroll(Object sender, ScrollEventArgs e)
		{
			ImageInfo info;
			int newOrigin;
			bool res = PIP.getImageInfo(out info);
			if (res)
			{
				newOrigin = m_Origin.X;

				switch (e.Type)
				{
					case ScrollEventType.LargeDecrement:
						newOrigin -= hScrollBar.LargeChange;
						break;
					case ScrollEventType.LargeIncrement:
						newOrigin += hScrollBar.LargeChange;
						break;
					case ScrollEventType.SmallDecrement:
						newOrigin -= hScrollBar.SmallChange;
						break;
					case ScrollEventType.SmallIncrement:
						newOrigin += hScrollBar.SmallChange;
						break;
					case ScrollEventType.EndScroll:
						m_Scrolling = false;
						break;
					case ScrollEventType.First:
						break;
					case ScrollEventType.Last:
						break;
					case ScrollEventType.ThumbPosition:
					case ScrollEventType.ThumbTrack:
						newOrigin = hScrollBar.Value;
						break;
				}

				// Same clamping across the width. For example, width 1000 and a 400-pixel view at
				// scale 2 give 200 columns, so newOrigin 900 becomes 800.
				newOrigin = Math.Max(newOrigin, 0);
				if(newOrigin != m_Origin.X && newOrigin <= (int)info.width)
				{
					Rectangle op = clientArea();
					int width = (int)(op.Width / m_Scale);
					int extent = newOrigin + width;
					if(extent > (int)info.width)
					{
						newOrigin = (int)info.width - width;
						hScrollBar.Value = newOrigin;
					}
					m_Origin.X = newOrigin;
					m_Scrolling = true;
					Invalidate();
				}
			}
		}

		#endregion

		#region Utility Routines

		/// <summary>
		/// Scales the rectangle and subtracts the scaled origin, then adds the draw offset.
		/// Position truncates and size rounds. For example, scale 2, origin (10,0), offset (5,5)
		/// and image rect (20,30,10,10) give (40-20+5, 60-0+5, 20, 20) = (25,65,20,20).
		/// </summary>
		Rectangle image2Client( Rectangle imageRect)
		{
			Rectangle clientRect = new Rectangle();

			Point drawingOrigin;

			if (m_AutoScale)
			{
				drawingOrigin = new Point(0, 0);
			}
			else
			{
				drawingOrigin = m_Origin;
			}

			double ucx = drawingOrigin.X * m_ActualScale;
			double ucy = drawingOrigin.Y * m_ActualScale;

			double dtx = imageRect.X * m_ActualScale;
			double dty = imageRect.Y * m_ActualScale;
			//convert back to client coordinates
			clientRect.X = (int)(dtx - ucx);
			clientRect.Y = (int)(dty - ucy);
			clientRect.Width = (int)(0.5 + (imageRect.Width * m_ActualScale));
			clientRect.Height = (int)(0.5 + (imageRect.Height * m_ActualScale));
			clientRect.Offset(m_Offset);
			return(clientRect);
		}

		/// <summary>
		/// The inverse of image2Client: remove the offset, divide by the actual scale, add the
		/// origin, and round by adding 0.5 before the int cast.
		/// </summary>
		Rectangle client2Image( Rectangle clientRect)
		{
			Rectangle imageRect = new Rectangle();

			Point drawingOrigin;

			if (m_AutoScale)
			{
				drawingOrigin = new Point(0, 0);
			}
			else
			{
				drawingOrigin = m_Origin;
			}

			double ucx = drawingOrigin.X;
			double ucy = drawingOrigin.Y;

			double dtx = (clientRect.X - m_Offset.X) / m_ActualScale;
			double dty = (clientRect.Y - m_Offset.Y) / m_ActualScale;
			//convert to image coordinates
			imageRect.X = (int)(dtx + ucx+0.5);
			imageRect.Y = (int)(dty + ucy+0.5);
			imageRect.Width = (int)(0.5 + clientRect.Width / m_ActualScale);
			imageRect.Height = (int)(0.5 + clientRect.Height / m_ActualScale);
			return(imageRect);
		}

		/// <summary>
		/// Same mapping as the rectangle overload, used for hit tests such as getMousePoint.
		/// </summary>
		Point client2Image( Point clientPoint)
		{
			Point imagePoint = new Point();

			Point drawingOrigin;

			if (m_AutoScale)
			{
				drawingOrigin = new Point(0, 0);
			}
			else
			{
				drawingOrigin = m_Origin;
			}

			double ucx = drawingOrigin.X;
			double ucy = drawingOrigin.Y;

			double dtx = (clientPoint.X - m_Offset.X) / m_ActualScale;
			double dty = (clientPoint.Y - m_Offset.Y) / m_ActualScale;
			//convert to image coordinates
			imagePoint.X = (int)(dtx + ucx+0.5);
			imagePoint.Y = (int)(dty + ucy+0.5);
			return(imagePoint);
		}

		/// <summary>
		/// Subtracts the visible bars. A non-flat border insets the top and left by Border3DSize,
		/// and the right and bottom by that size plus one pixel only where no bar sits. For
		/// example, 200x100 with no bars and a 2x2 border gives (2,2,195,95).
		/// </summary>
		Rectangle clientArea()
		{
			Rectangle rect = this.ClientRectangle;
			if (hScrollBar.Visible) rect.Height -= hScrollBar.Height;
			if (vScrollBar.Visible) rect.Width -= vScrollBar.Width;

			if (m_BorderStyle != Border3DStyle.Flat)
			{
				Size sz = SystemInformation.Border3DSize;
				int reduceWidth, reduceHeight;
				if (vScrollBar.Visible)
				{
					reduceWidth = rect.Width - sz.Width;
				}
				else
				{
					reduceWidth = rect.Width - (sz.Width * 2) - 1;
				}
				if (hScrollBar.Visible)
				{
					reduceHeight = rect.Height - sz.Height;
				}
				else
				{
					reduceHeight = rect.Height - (sz.Height * 2) - 1;
				}
				rect = new Rectangle(rect.X + sz.Width, rect.Y + sz.Height, reduceWidth, reduceHeight);
			}
			return(rect);
		}

		/// <summary>
		/// A bar is needed when the scaled image exceeds the bordered client span. The loop runs
		/// twice because one bar appearing can shrink the other direction enough to need the
		/// second. For example, on 300x300 with a scaled 310x295 image, the horizontal bar is
		/// needed first; if its height brings the height below 295, the vertical bar follows.
		/// </summary>
		void setScrollBarStates()
		{
			ImageInfo info = new ImageInfo();
			if (!m_AutoScale && PIP.getImageInfo(out info))
			{
				Rectangle rect = ClientRectangle;
				if (m_BorderStyle != Border3DStyle.Flat)
				{
					Size sz = SystemInformation.Border3DSize;
					rect.Height -= (sz.Height * 2) + 1;
					rect.Width -= (sz.Width * 2) + 1;
				}

				long scaledWidth = (long)(info.width * m_Scale);
				long scaledHeight = (long)(info.height * m_Scale);
				bool vert = (rect.Height < scaledHeight);
				bool horz = rect.Width < scaledWidth;
				// too bad we can't get the actual windows client area of
				// a control which is in a normal state like before it becomes visible
				// In the following the scroll bar width changes from the clientRect to
				// to the client area from (risking a potential endless recursion loop.
				for (int i = 1; i <= 2; i++)
				{
					// if we have a horizontal bar then use it to calc extents for vertical
					if (horz && !vert)
						vert = (rect.Height - hScrollBar.Height) < scaledHeight;
					if (vert && !horz)
						horz = (rect.Width - vScrollBar.Width) < scaledWidth;
				}

				hScrollBar.Visible = horz;
				vScrollBar.Visible = vert;
				hScrollBar.Value = m_Origin.X;
				vScrollBar.Value = m_Origin.Y;
			}
			else
			{
				hScrollBar.Visible = false;
				vScrollBar.Visible = false;
			}
		}

		/// <summary>
		/// Maximum is in image pixels. SmallChange is 1 when zoomed in, otherwise the truncated
		/// 1/scale, e.g. 4 at scale 0.25. LargeChange is 90% of the client span in image pixels,
		/// e.g. 500 client pixels at scale 2 give 225.
		/// </summary>
		void setBarRange(ScrollBar bar, long dimension, int clientDimension)
		{
			bar.Maximum = (int)dimension;
			if (m_Scale > 1)
			{
				bar.SmallChange = 1;
			}
			else
			{
				bar.SmallChange = (int)(1.0 / (m_Scale));
			}
			bar.LargeChange = (int)(clientDimension / m_Scale * 0.9);
		}

		/// <summary>
		/// Draws straight onto the control each tick, not through a paint, so the outline appears
		/// without a full image redraw.
		/// </summary>
		private void OnTimer(Object myObject, EventArgs myEventArgs)
		{
			if (validOpRect)
			{
				Graphics g = CreateGraphics();
				try
				{
					drawArea(g);
				}
				finally
				{
					g.Dispose();
				}

			}
		}

		/// <summary>
		/// Hiding the bars first lets imageChanged and setScrollBarStates size against the whole
		/// client area.
		/// </summary>
		void resetDisplayInfo()
		{
			hScrollBar.Visible = false;
			vScrollBar.Visible = false;
			PIP.deleteDisplayInfo();
			imageChanged();
		}

		/// <summary>
		/// The selection is converted with the scale and offset from the last draw.
		/// </summary>
		void drawArea(Graphics g)
		{
			using(Pen p = new Pen(m_PenColor.color()))
			{
				Rectangle rect = image2Client(m_OpRect);
				g.DrawRectangle(p, rect);
			}
		}

		/// <summary>
		/// Tests a rectangle of the given size centered on location plus offset; for example,
		/// location (100,50), offset (0,0) and size 6x6 give (97,47,6,6).
		/// </summary>
		bool inBox(Point location, Size offset, Size size, Point cursorPoint)
		{
			Point midPoint = new Point(location.X + offset.Width, location.Y + offset.Height);
			Size halfSize = new Size(size.Width / 2, size.Height / 2);
			midPoint.Offset(-halfSize.Width, -halfSize.Height);
			Rectangle rect = new Rectangle(midPoint, size);
			return rect.Contains(cursorPoint);
		}

		/// <summary>
		/// Shows a resize or move cursor for the handle under the pointer, and the arrow otherwise
		/// or when there is no selection.
		/// </summary>
		void updateCursor(MouseEventArgs e)
		{
			if (validOpRect)
			{
				Point pt = new Point(e.X, e.Y);

				switch (sizingSpot(pt))
				{
				case SizingSpotType.TopLeft:
				case SizingSpotType.BotRight:
					Cursor = Cursors.SizeNWSE;
					break;
				case SizingSpotType.TopRight:
				case SizingSpotType.BotLeft:
					Cursor = Cursors.SizeNESW;
					break;
				case SizingSpotType.TopMid:
				case SizingSpotType.BotMid:
					Cursor = Cursors.SizeNS;
					break;
				case SizingSpotType.LeftMid:
				case SizingSpotType.RightMid:
					Cursor = Cursors.SizeWE;
					break;
				case SizingSpotType.InsideBox: //inside layout
					Cursor = Cursors.SizeAll;
					break;
				default:
					Cursor = Cursors.Arrow;
					break;
				}
			}
			else
			{
				Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Corners are tested before edges because the edge bands run the full side and overlap the
		/// corners, and the interior comes last. Each handle reaches 3 pixels either side of the
		/// outline.
		/// </summary>
		SizingSpotType sizingSpot(Point cursorPoint)
		{
			SizingSpotType anchor = SizingSpotType.NoSpot;
			if (validOpRect)
			{
				//generate anchor point depending on state of start and end break;
				Rectangle clientRect = image2Client(m_OpRect);
				Size cornerSquare = new Size(6, 6);
				Size hLine = new Size(clientRect.Width, 6);
				Size vLine = new Size(6, clientRect.Height);

				if (inBox(clientRect.Location, new Size(0, 0), cornerSquare, cursorPoint))
				{
					anchor = SizingSpotType.TopLeft;
				}
				else if (inBox(clientRect.Location, new Size(clientRect.Width, 0), cornerSquare, cursorPoint))
				{
					anchor = SizingSpotType.TopRight;
				}
				else if (inBox(clientRect.Location, new Size(clientRect.Width, clientRect.Height), cornerSquare, cursorPoint))
				{
					anchor = SizingSpotType.BotRight;
				}
				else if (inBox(clientRect.Location, new Size(0, clientRect.Height), cornerSquare, cursorPoint))
				{
					anchor = SizingSpotType.BotLeft;
				}
				else if (inBox(clientRect.Location, new Size(clientRect.Width / 2, 0), hLine, cursorPoint))
				{
					anchor = SizingSpotType.TopMid;
				}
				else if (inBox(clientRect.Location, new Size(clientRect.Width / 2, clientRect.Height),
						  hLine, cursorPoint))
				{
					anchor = SizingSpotType.BotMid;
				}
				else if (inBox(clientRect.Location, new Size(0, clientRect.Height / 2), vLine, cursorPoint))
				{
					anchor = SizingSpotType.LeftMid;
				}
				else if (inBox(clientRect.Location, new Size(clientRect.Width, clientRect.Height / 2),
						  vLine, cursorPoint))
				{
					anchor = SizingSpotType.RightMid;
				}
				else if (clientRect.Contains(cursorPoint))
				{
					anchor = SizingSpotType.InsideBox;
				}
			}
			return anchor;
		}

		/// <summary>
		/// Applies the drag delta since mouse-down to the saved rectangle. For example, previous
		/// (50,50,100,80) dragged by (+10,-10) at BotRight gives FromLTRB(50,50,160,120) =
		/// (50,50,110,70). Crossing the opposite edge gives a negative size, which OnMouseUp
		/// normalizes.
		/// </summary>
		void handleMouseMoveModifying(MouseEventArgs e)
		{
			Rectangle movingRect = new Rectangle(m_PreviousOpRect.X,
											     m_PreviousOpRect.Y,
											     m_PreviousOpRect.Width,
											     m_PreviousOpRect.Height);
			Point newLocation = new Point(e.X -m_SelectionOrigin.X,e.Y -m_SelectionOrigin.Y);

			switch (m_BoxAnchor)
			{
			case SizingSpotType.InsideBox:
				movingRect.Offset(newLocation);
				break;
			case SizingSpotType.TopLeft:
				movingRect = Rectangle.FromLTRB(m_PreviousOpRect.Left + newLocation.X,
														m_PreviousOpRect.Top + newLocation.Y,
														m_PreviousOpRect.Right,
														m_PreviousOpRect.Bottom);
				break;
			case SizingSpotType.TopMid:
				movingRect = Rectangle.FromLTRB(m_PreviousOpRect.Left,
														m_PreviousOpRect.Top + newLocation.Y,
														m_PreviousOpRect.Right,
														m_PreviousOpRect.Bottom);
				break;
			case SizingSpotType.TopRight:
				movingRect = Rectangle.FromLTRB(m_PreviousOpRect.Left,
														m_PreviousOpRect.Top + newLocation.Y,
														m_PreviousOpRect.Right + newLocation.X,
														m_PreviousOpRect.Bottom);
				break;
			case SizingSpotType.LeftMid:
				movingRect = Rectangle.FromLTRB(m_PreviousOpRect.Left + newLocation.X,
														m_PreviousOpRect.Top,
														m_PreviousOpRect.Right,
														m_PreviousOpRect.Bottom);
				
				break;
			case SizingSpotType.RightMid:
				movingRect = Rectangle.FromLTRB(m_PreviousOpRect.Left,
														m_PreviousOpRect.Top,
														m_PreviousOpRect.Right + newLocation.X,
														m_PreviousOpRect.Bottom);
				break;
			case SizingSpotType.BotLeft:
				movingRect = Rectangle.FromLTRB(m_PreviousOpRect.Left + newLocation.X,
														m_PreviousOpRect.Top,
														m_PreviousOpRect.Right,
														m_PreviousOpRect.Bottom + newLocation.Y);
				break;
			case SizingSpotType.BotMid:
				movingRect = Rectangle.FromLTRB(m_PreviousOpRect.Left,
														m_PreviousOpRect.Top,
														m_PreviousOpRect.Right,
														m_PreviousOpRect.Bottom + newLocation.Y);
				break;
			case SizingSpotType.BotRight:
				movingRect = Rectangle.FromLTRB(m_PreviousOpRect.Left,
														m_PreviousOpRect.Top,
														m_PreviousOpRect.Right + newLocation.X,
														m_PreviousOpRect.Bottom + newLocation.Y);
				break;
			}
			m_SelectingBox.move(RectangleToScreen(movingRect));
		}

		/// <summary>
		/// The rubber band starts only after the pointer moves more than 3 pixels on both axes; a
		/// drag of 10 pixels across and 2 down stays in StartSelected.
		/// </summary>
		void handleMouseMoveStart(MouseEventArgs e)
		{
			Rectangle boxRect;
			if (MouseFunction == MouseFunctionType.AreaSelectFunction ||
				MouseFunction == MouseFunctionType.FreehandSelectFunction)
			{
				if (Math.Abs(m_SelectionOrigin.X - e.X) > 3 && Math.Abs(m_SelectionOrigin.Y - e.Y) > 3)
				{
					boxRect = Rectangle.FromLTRB(m_SelectionOrigin.X,
												 m_SelectionOrigin.Y,
												 e.X, e.Y);
					m_DrawingState = DrawingState.Selecting;
					m_SelectingBox = new Box(RectangleToScreen(boxRect));
				}
			}
		}

		/// <summary>
		/// Capture keeps move and up events coming while the pointer is outside the control;
		/// OnMouseUp releases it.
		/// </summary>
		void handleMouseMoveSelecting(MouseEventArgs e)
		{
			if (MouseFunction == MouseFunctionType.AreaSelectFunction ||
				MouseFunction == MouseFunctionType.FreehandSelectFunction)
			{
				Rectangle boxRect = Rectangle.FromLTRB(m_SelectionOrigin.X, m_SelectionOrigin.Y,
											 e.X, e.Y);
				m_SelectingBox.move(RectangleToScreen(boxRect));
				Capture = true;
			}

		}

		#endregion


		/// <summary>
		/// m_P is set to null so a second Dispose call skips it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// The marquee timer would otherwise go on drawing on the disposed control.
					m_AreaTimer.Dispose();
					if(m_P != null)
					{
						m_P.Dispose();
						m_P = null;
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
