/*
 * Represents one tab of a document tab strip and paints it with GDI+. It holds the tab's text,
 * icon, attached view, state flags and bounds. UpdateUI builds the outline polygon that Offset,
 * HitTest and Draw all read, so it must run before any of them. Those three throw while the
 * polygon is still unbuilt. Draw fills, labels and outlines that polygon according to the selected
 * and hover flags.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Unvell.UIControls
{
	internal class DocumentTab
	{
		/// <summary>
		/// Shared by every tab: text is left-aligned and vertically centred within its rectangle.
		/// </summary>
		static readonly StringFormat sf;

		static DocumentTab()
		{
			sf = new StringFormat();
			sf.Alignment = StringAlignment.Near;
			sf.LineAlignment = StringAlignment.Center;
		}

		Image image;

		public Image Image
		{
			get { return image; }
			set { image = value; }
		}

		string text;

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		public IControlView View { get; set; }

		bool isSelected;

		public bool IsSelected
		{
			get { return isSelected; }
			set { isSelected = value; }
		}

		bool isActivated;

		public bool IsActivated
		{
			get { return isActivated; }
			set { isActivated = value; }
		}

		bool isHover;

		public bool IsHover
		{
			get { return isHover; }
			set { isHover = value; }
		}

		bool isChanged;

		public bool IsChanged
		{
			get { return isChanged; }
			set { isChanged = value; }
		}

		Rectangle bound;

		public Rectangle Bound
		{
			get { return bound; }
			set
			{
				this.bound = value;
				// The close box is placed from the selected flag as it is now, so changing
				// IsSelected later leaves it in place until UpdateUI runs. For example, Right 200
				// and Top 0 on a selected tab give the corner (182, 8).
				closeRect = new Rectangle(
					bound.Right - (this.isSelected ? 18 : 17),
					bound.Top + (this.isSelected ? 8 : 9),
					Properties.Resources.x.Width + 3,
					Properties.Resources.x.Height + 3);
			}
		}

		object tag;

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		Point[] points;

		Rectangle closeRect;

		public Rectangle CloseRect { get { return closeRect; } }

		bool isCloseHover;

		public bool IsCloseHover
		{
			get { return isCloseHover; }
			set { isCloseHover = value; }
		}

		internal void UpdateUI()
		{
			// The left edge slants because its x offset comes from Bottom. For bound (0,0,120,24)
			// the points are (0,20), (16,4), (20,2), (116,2), (120,5), (120,24) and (0,24).
			this.points = new Point[] {
					new Point(bound.Left, bound.Bottom-4),
					new Point(bound.Left + (bound.Bottom-4)-4, bound.Top + 4),
					new Point(bound.Left + (bound.Bottom-4), bound.Top+2),
					new Point(bound.Right-4, bound.Top + 2),
					new Point(bound.Right, bound.Top+5),
					new Point(bound.Right, bound.Bottom),
					new Point(bound.Left, bound.Bottom),
				};

			closeRect = new Rectangle(
					bound.Right - (this.isSelected ? 18 : 17),
					bound.Top + (this.isSelected ? 8 : 9),
					Properties.Resources.x.Width + 3,
					Properties.Resources.x.Height + 3);
		}

		internal void Offset(int width)
		{
			bound.Offset(width, 0);
			closeRect.Offset(width, 0);

			// The polygon is shifted too, so hit testing and drawing follow the moved tab.
			for (int i = 0; i < points.Length; i++)
				points[i].X += width;
		}

		internal bool HitTest(Point p, Graphics g)
		{
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddPolygon(points);
				return path.IsVisible(p, g);
			}
		}

		internal void Draw(Graphics g)
		{
			// Selected takes priority over hover when choosing the fill.
			if (isSelected)
			{
				using (Brush b = new LinearGradientBrush(bound, Color.White,
					SystemColors.GradientActiveCaption, LinearGradientMode.Vertical))
				{
					g.FillPolygon(b, points);
				}
			}
			else if (isHover)
			{
				using (Brush b = new LinearGradientBrush(bound, Color.White,
					SystemColors.GradientInactiveCaption, LinearGradientMode.Vertical))
				{
					g.FillPolygon(b, points);
				}
			}
			else
			{
				g.FillPolygon(Brushes.White, points);
			}

			if (this.image != null)
			{
				// Unselected tabs draw their icon and text one pixel lower and further right than
				// selected ones.
				Rectangle ir = new Rectangle(
					bound.Left + (this.isSelected ? 20 : 21),
					bound.Top + (this.isSelected ? 2 : 3) + (bound.Height - image.Height) / 2,
					16, 16);
				g.DrawImage(this.image, ir);
			}

			Rectangle tr = new Rectangle(
				bound.Left + (this.image == null ? 20 : 18 + 20) + (this.isSelected ? 0 : 1),
				bound.Top + (this.isSelected ? 4 : 5),
				bound.Width - (this.image == null ? 20 : 18 + 20),
				bound.Height - 4);

			if (this.isSelected)
			{
				using (Font bf = new Font(SystemFonts.DefaultFont, FontStyle.Bold))
				{
					g.DrawString(text, bf, Brushes.Black, tr, sf);
				}
			}
			else
			{
				g.DrawString(text, SystemFonts.DefaultFont, Brushes.Black, tr, sf);
			}

			// The close glyph appears only on hover, with a black frame when the pointer is over
			// the box itself.
			if (this.isHover)
			{
				g.DrawImage(Properties.Resources.x, this.closeRect.X + 2, this.closeRect.Y + 2);

				if (this.isCloseHover)
				{
					g.DrawRectangle(Pens.Black, this.closeRect);
				}
			}

			// The outline is drawn last so it sits over the fill.
			g.DrawPolygon(SystemPens.ActiveBorder, points);
		}
	}
}
