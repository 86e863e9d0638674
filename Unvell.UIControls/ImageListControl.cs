/*
 * Shows small images as clickable icons in two layouts: a wrapping grid control and a single-row
 * toolbar item. The toolbar item has a drop button that opens a drop-down window hosting the grid.
 * A click in the grid raises the grid's ImageClicked, which the window passes on. The toolbar item
 * then takes the window's selected item, closes the drop-down and raises its own ImageClicked.
 * Each layout keeps its own list of ImageItemInfo records and uses the same spacing constant for
 * painting and hit testing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace Unvell.UIControls
{
	/// <summary>
	/// Grid of icons that wraps into rows. It sets its own Height from the item count and its width
	/// each time items are added or it is resized.
	/// </summary>
	public class ImageListControl : Control
	{
		/// <summary>
		/// Gap in pixels between icons and around the edges; layout, painting and hit testing all
		/// use it, so they stay aligned only if they share it.
		/// </summary>
		private static readonly int space = 4;

		/// <summary>
		/// Setting the size neither recomputes rows nor repaints; the new size takes effect at the
		/// next UpdateRows, which runs on add or resize.
		/// </summary>
		public Size ImageSize
		{
			get { return imageSize; }
			set { imageSize = value; }
		}

		private List<ImageItemInfo> imageList = new List<ImageItemInfo>();
		private Size imageSize = new Size(16, 16);
		/// <summary>
		/// hoverIndex is the item under the pointer, or -1 for none; lastHoverIndex lets
		/// OnMouseMove repaint only when it changes.
		/// </summary>
		private int hoverIndex = -1, lastHoverIndex = -1;
		/// <summary>
		/// Columns per row, set by UpdateRows and read by OnPaint and GetIndexByPos.
		/// </summary>
		private int itemsInLine;

		public ImageListControl()
		{
			this.DoubleBuffered = true;
			this.Dock = DockStyle.Top;
			// Placeholder only; UpdateRows replaces it once items are added or the control is
			// resized.
			this.Height = 16;
			this.BackColor = Color.White;
		}

		/// <summary>
		/// Returns the hover index, so it is the item pressed last or under the pointer, and -1
		/// after the mouse leaves.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				return hoverIndex;
			}
		}

		/// <summary>
		/// Bounds-checked lookup of the hovered item; null when hoverIndex is -1 or past the list.
		/// </summary>
		public ImageItemInfo CheckedItem
		{
			get
			{
				if (this.hoverIndex >= 0 && this.hoverIndex < this.imageList.Count)
				{
					return this.imageList[this.hoverIndex];
				}

				return null;
			}
		}

		public ImageItemInfo AddImage(string name, string path) { return this.AddImage(name, path, null); }
		/// <summary>
		/// Opens the file read-only, allowing other readers, and disposes it once the image has
		/// been copied from it.
		/// </summary>
		public ImageItemInfo AddImage(string name, string path, Type type)
		{
			using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return AddImage(name, fs, type);
			}
		}

		public ImageItemInfo AddImage(string name, byte[] buf, Type type)
		{
			using (var ms = new MemoryStream(buf))
			{
				return AddImage(name, ms, type);
			}
		}

		/// <summary>
		/// Returns null, without adding anything, if the stream cannot be decoded, because every
		/// exception is swallowed.
		/// </summary>
		public ImageItemInfo AddImage(string name, Stream stream, Type type)
		{
			try
			{
				// The image is copied, as an image read from a stream needs that stream open while it lives.
				using (var image = Image.FromStream(stream))
				{
					return this.AddImage(name, new Bitmap(image), type);
				}
			}
			catch { return null; }
		}

		public ImageItemInfo AddImage(string name, Image image, Type type) { return AddImage(name, image, type, null); }
		public ImageItemInfo AddImage(string name, Image image, Func<object> creator) { return AddImage(name, image, null, creator); }

		/// <summary>
		/// The name becomes the item's Tooltip; type and creator are only stored.
		/// </summary>
		public ImageItemInfo AddImage(string name, Image image, Type type, Func<object> creator)
		{
			return this.AddImage(new ImageItemInfo
			{
				Tooltip = name,
				Image = image,
				Type = type,
				Creator = creator
			});
		}

		/// <summary>
		/// Appends, then recomputes rows so Height grows to fit, and returns the same object it was
		/// given.
		/// </summary>
		public ImageItemInfo AddImage(ImageItemInfo itemInfo)
		{
			imageList.Add(itemInfo);
			this.Invalidate();
			UpdateRows();
			return itemInfo;
		}

		private void UpdateRows()
		{
			// An empty list collapses the control to zero height.
			if (this.imageList.Count == 0)
			{
				this.Height = 0;
			}
			else
			{
				itemsInLine = (this.ClientRectangle.Width - space) / (imageSize.Width + space);

				// Also zero height when not even one icon fits in the width.
				if (itemsInLine <= 0)
				{
					this.Height = 0;
				}
				else
				{
					// Rows are the items divided by itemsInLine, rounded up, as OnPaint wraps them.
					// Example: width 84, 16px images gives 4 per line; 9 items make 3 rows.
					this.Height = space + ((imageList.Count + this.itemsInLine - 1) / this.itemsInLine) * (imageSize.Height + space);
				}
			}

			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var g = e.Graphics;

			int x = space, y = space;

			// Walks the items in the same stride UpdateRows assumes: each icon takes
			// ImageSize.Width plus space.
			for (int i = 0; i < this.imageList.Count; i++)
			{
				// Starts a new row after every itemsInLine items, returning x to the left margin.
				if (i > 0 && i % itemsInLine == 0)
				{
					x = space;
					y += imageSize.Height + space;
				}

				if (this.hoverIndex == i)
				{
					// The box starts 2px above and left of the icon and, being Width+3 wide, ends
					// 1px past its right and bottom edges.
					var hoverRect = new Rectangle(x - 2, y - 2, this.imageSize.Width + 3, this.imageSize.Height + 3);

					using (var b = new LinearGradientBrush(hoverRect, Color.White,
						SystemColors.GradientActiveCaption, 90))
					{
						g.FillRectangle(b, hoverRect);
					}

					// The four lines draw a border just outside the gradient box.
					var hoverPen = SystemPens.MenuHighlight;

					g.DrawLine(hoverPen, hoverRect.X, hoverRect.Y - 1,
						hoverRect.Right, hoverRect.Y - 1);
					g.DrawLine(hoverPen, hoverRect.X, hoverRect.Bottom,
						hoverRect.Right, hoverRect.Bottom);
					g.DrawLine(hoverPen, hoverRect.X - 1, hoverRect.Y,
						hoverRect.X - 1, hoverRect.Bottom - 1);
					g.DrawLine(hoverPen, hoverRect.Right + 1, hoverRect.Y,
						hoverRect.Right + 1, hoverRect.Bottom - 1);
				}

				g.DrawImage(imageList[i].Image, x, y, imageSize.Width, imageSize.Height);

				x += imageSize.Width + space;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			UpdateRows();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Repaints only when the hovered index changes, not on every pixel of movement.
			hoverIndex = GetIndexByPos(e.X, e.Y);

			if (hoverIndex != lastHoverIndex)
			{
				lastHoverIndex = hoverIndex;
				this.Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Clears both indices so no highlight is left behind and SelectedIndex reads -1.
			hoverIndex = lastHoverIndex = -1;
			this.Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A press selects the item under it; handlers get null args and read SelectedIndex or
			// CheckedItem to see which item it was.
			hoverIndex = GetIndexByPos(e.X, e.Y);
			if (hoverIndex != -1 && imageClicked != null)
			{
				imageClicked(this, null);
			}
		}

		event EventHandler imageClicked;
		public event EventHandler ImageClicked
		{
			add { imageClicked += value; }
			remove { imageClicked -= value; }
		}

		/// <summary>
		/// Column from x, row from y, index = row * itemsInLine + column. Example with 16px icons
		/// and 4 per line: point (45, 25) gives column 41/20=2 and row 21/20=1, so index 6.
		/// </summary>
		private int GetIndexByPos(int x, int y)
		{
			int i = (x - space) / (imageSize.Width + space);

			// Points right of the last full column map to nothing rather than wrapping to the next
			// row.
			if (i >= this.itemsInLine)
			{
				return -1;
			}

			int idx = i + (y - space) / (this.imageSize.Height + space) * this.itemsInLine;

			// Cells in the last row beyond the final item give -1.
			if(idx > this.imageList.Count - 1)
			{
				idx = -1;
			}

			return idx;
		}
	}

	/// <summary>
	/// Toolbar item that shows its images in one unwrapped row, with a drop button at the right
	/// edge that opens a SmallImageListWindow.
	/// </summary>
	public class SmallImageListToolStripItem : ToolStripItem
	{
		private List<ImageItemInfo> imageList = new List<ImageItemInfo>();
		private Size imageSize = new Size(16, 16);
		private SmallImageListWindow dropPanel = new SmallImageListWindow();
		private int hoverIndex = -1, lastHoverIndex = -1;
		private bool isPressed = false;
		private static readonly Font moreButtonFont = new Font(FontFamily.GenericSansSerif, 8);
		private static readonly int space = 4;
		/// <summary>
		/// checkedIndex points into this item's own list; checkedItem may instead come from the
		/// drop-down, in which case checkedIndex is left as it was.
		/// </summary>
		private int checkedIndex = -1;
		private ImageItemInfo checkedItem = null;
		private string moreText = string.Empty;
		/// <summary>
		/// Measured width of MoreText in pixels, added to the drop button's width; set by the
		/// MoreText setter.
		/// </summary>
		private int moreButtonWidth = 0;

		public Size ImageSize
		{
			get { return imageSize; }
			set { imageSize = value; }
		}

		public SmallImageListWindow DropPanel
		{
			get { return dropPanel; }
			set { dropPanel = value; }
		}

		public ImageListControl ImageListPanel
		{
			get { return dropPanel.ImageListPanel; }
		}

		public SmallImageListToolStripItem()
		{
			dropPanel.OwnerItem = this;
			// A pick in the drop-down becomes this item's CheckedItem, closes the drop-down and is
			// reported through this item's ImageClicked.
			dropPanel.ImageClicked += (s, e) =>
			{
				this.checkedItem = dropPanel.SelectedImageItem;

				dropPanel.Close(ToolStripDropDownCloseReason.ItemClicked);

				if (imageClicked != null)
				{
					imageClicked(this, null);
				}
			};

			// Clears the pressed look however the drop-down closes.
			dropPanel.VisibleChanged += dropPanel_VisibleChanged;
		}

		public override Size GetPreferredSize(Size constrainingSize)
		{
			// Fixed at 300x23 whatever constraint is passed.
			return new Size(300, 23);
		}

		void dropPanel_VisibleChanged(object sender, EventArgs e)
		{
			if (!dropPanel.Visible)
			{
				isPressed = false;
				this.Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			Rectangle rectDrawFrame = new Rectangle(0, 0, this.Size.Width, this.Size.Height);

			g.FillRectangle(Brushes.White, rectDrawFrame);

			// Shrinks by 1 so Right and Bottom are the last drawable pixels.
			rectDrawFrame.Width -= 1;
			rectDrawFrame.Height -= 1;

			// Drop button area: 15px for the arrow plus the measured text width, flush with the
			// right edge.
			Rectangle arrowRect = new Rectangle(
				rectDrawFrame.Right - 15 - this.moreButtonWidth, rectDrawFrame.Y + 1,
				15 + this.moreButtonWidth, rectDrawFrame.Height);

			using (var b = new LinearGradientBrush(arrowRect, 
				Color.White, SystemColors.GradientActiveCaption, 90))
			{
				g.FillRectangle(b, arrowRect);

				if (this.moreButtonWidth > 0)
				{
					Rectangle textRect = new Rectangle(rectDrawFrame.Right - 15 - this.moreButtonWidth, rectDrawFrame.Y + 2,
						this.moreButtonWidth + 5, rectDrawFrame.Height);

					// A pressed button draws its text 1px down and right.
					if (isPressed) { textRect.Offset(1, 1); }
					
					using (var textFormat = new StringFormat())
					{
						textFormat.LineAlignment = StringAlignment.Center;
						textFormat.Alignment = StringAlignment.Center;

						g.DrawString(this.moreText, moreButtonFont, Brushes.Black, textRect, textFormat);
					}
				}
			}

			if (isPressed) { rectDrawFrame.Offset(1, 1); }

			// Triangle arrow between 12 and 5px from the right edge, at rows 10 to 14, drawn
			// silver when disabled.
			g.FillPolygon(this.Enabled ? Brushes.Black : Brushes.Silver, new Point[]{
				new Point(rectDrawFrame.Right - 12, rectDrawFrame.Top + 10),
				new Point(rectDrawFrame.Right - 5, rectDrawFrame.Top + 10),
				new Point(rectDrawFrame.Right - 9, rectDrawFrame.Top + 14),
			});

			int x = space;

			for (int i = 0; i < this.imageList.Count; i++)
			{
				// Highlights the hovered and the checked icon; the checked one's gradient starts
				// light yellow instead of white.
				if (hoverIndex == i || i == this.checkedIndex)
				{
					var hoverRect = new Rectangle(x - 2, space - 2, this.imageSize.Width + 3, this.imageSize.Height + 3);

					using (var b = new LinearGradientBrush(hoverRect, i == checkedIndex ? Color.LightGoldenrodYellow :
						Color.White,
						SystemColors.GradientActiveCaption, 90))
					{
						g.FillRectangle(b, hoverRect);
					}

					var hoverPen = SystemPens.MenuHighlight;

					g.DrawLine(hoverPen, hoverRect.X, hoverRect.Y - 1,
						hoverRect.Right - 1, hoverRect.Y - 1);
					g.DrawLine(hoverPen, hoverRect.X, hoverRect.Bottom,
						hoverRect.Right - 1, hoverRect.Bottom);
					g.DrawLine(hoverPen, hoverRect.X - 1, hoverRect.Y,
						hoverRect.X - 1, hoverRect.Bottom - 1);
					g.DrawLine(hoverPen, hoverRect.Right, hoverRect.Y,
						hoverRect.Right, hoverRect.Bottom - 1);

					if (i == this.checkedIndex)
					{
						g.DrawLine(Pens.Silver, hoverRect.X, hoverRect.Y,
							hoverRect.Right, hoverRect.Y);
					}
				}

				// The checked icon is drawn 1px lower and the others 1px to the left.
				int ix = x + (i == this.checkedIndex ? 0 : -1), iy = space + (i == this.checkedIndex ? 1 : 0);

				if (this.Enabled)
				{
					g.DrawImage(imageList[i].Image, ix, iy, imageSize.Width, imageSize.Height);
				}
				else
				{
					ControlPaint.DrawImageDisabled(g, imageList[i].Image, ix, iy, Color.White);
				}

				x += imageSize.Width + space;
			}
		}

		protected override void OnBoundsChanged()
		{
			base.OnBoundsChanged();

			// Keeps the drop-down as wide as this item.
			this.dropPanel.Width = this.Bounds.Width;
		}

		public ImageItemInfo AddImage(string name, string path) { return this.AddImage(name, path, null); }
		public ImageItemInfo AddImage(string name, string path, Type type)
		{
			using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return AddImage(name, fs, type);
			}
		}

		public ImageItemInfo AddImage(string name, byte[] buf, Type type)
		{
			using (var ms = new MemoryStream(buf))
			{
				return AddImage(name, ms, type);
			}
		}

		public ImageItemInfo AddImage(string name, Stream stream, Type type)
		{
			try
			{
				// The image is copied, as an image read from a stream needs that stream open while it lives.
				using (var image = Image.FromStream(stream))
				{
					return this.AddImage(name, new Bitmap(image), type);
				}
			}
			catch { return null; }
		}

		public ImageItemInfo AddImage(string name, Image image, Type type) { return this.AddImage(name, image, type, null); }
		public ImageItemInfo AddImage(string name, Image image, Func<object> creator) { return this.AddImage(name, image, null, creator); }

		public ImageItemInfo AddImage(string name, Image image, Type type, Func<object> creator)
		{
			return this.AddImage(new ImageItemInfo
			{
				Tooltip = name,
				Image = image,
				Type = type,
				Creator = creator
			});
		}

		public ImageItemInfo AddImage(ImageItemInfo itemInfo)
		{
			// Unlike the grid, adding needs no row math; it repaints only while visible.
			this.imageList.Add(itemInfo);
			if (this.Visible)
			{
				this.Invalidate();
			}

			return itemInfo;
		}

		public int CheckedIndex
		{
			get
			{
				return this.checkedIndex;
			}

			set
			{
				// With a value outside the list, checkedIndex still changes but checkedItem keeps
				// the item it had.
				if (this.checkedIndex != value)
				{
					this.checkedIndex = value;
					if (this.checkedIndex >= 0 && this.checkedIndex < this.imageList.Count)
					{
						this.checkedItem = this.imageList[this.checkedIndex];
					}
					this.Invalidate();
				}
			}
		}

		public ImageItemInfo CheckedItem
		{
			get
			{
				return this.checkedItem;
			}
		}
		
		public string MoreText
		{
			get
			{
				return this.moreText;
			}

			set
			{
				if (this.moreText != value)
				{
					this.moreText = value;
					// Measured once per change; OnPaint and OnMouseDown both use this width.
					this.moreButtonWidth = TextRenderer.MeasureText(this.moreText, moreButtonFont).Width;
					this.Invalidate();
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			hoverIndex = GetIndexByPos(e.X, e.Y);

			if (hoverIndex != lastHoverIndex)
			{
				lastHoverIndex = hoverIndex;
				this.Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			hoverIndex = lastHoverIndex = -1;
			this.Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Presses left of Width - 26 - moreButtonWidth pick an icon; the rest open the
			// drop-down. Example: width 300 with no text gives icons below x 274.
			if (e.X < this.Width - 26 - this.moreButtonWidth)
			{
				hoverIndex = GetIndexByPos(e.X, e.Y);
				if (hoverIndex != -1)
				{
					this.checkedIndex = hoverIndex;
					this.checkedItem = imageList[this.checkedIndex];

					if (imageClicked != null)
					{
						imageClicked(this, null);
					}
				}
			}
			else
			{
				isPressed = true;
				// Converts this item's bounds to screen coordinates so the drop-down opens
				// directly under it.
				var rc = this.Parent.RectangleToScreen(this.Bounds);
				dropPanel.Show(rc.X, rc.Y + rc.Height);
				this.Invalidate();
			}
		}

		event EventHandler imageClicked;
		public event EventHandler ImageClicked
		{
			add { imageClicked += value; }
			remove { imageClicked -= value; }
		}

		private int GetIndexByPos(int x, int y)
		{
			// One row, so only x matters. Example with 16px icons and 3 items: x past 60 gives -1,
			// and x 50 gives 46/20 = 2.
			if (x > (imageSize.Width + space) * imageList.Count)
			{
				return -1;
			}

			return (x - space) / (imageSize.Width + space);
		}
	}

	/// <summary>
	/// Record for one icon: the image, its Tooltip text and an optional Type or Creator, which are
	/// stored for callers.
	/// </summary>
	public class ImageItemInfo
	{
		public ImageItemInfo() { }

		public ImageItemInfo(string name, Image image, Type type)
		{
			this.Tooltip = name;
			this.Image = image;
			this.Type = type;
		}

		public ImageItemInfo(string name, Image image, Func<object> creator)
		{
			this.Tooltip = name;
			this.Image = image;
			this.Creator = creator;
		}

		public string Tooltip { get; set; }
		public Image Image { get; set; }
		public Type Type { get; set; }
		public Func<object> Creator { get; set; }
	}

	public class SmallImageListMenuItem : ToolStripDropDownItem
	{
		ToolStripControlHost host;

		/// <summary>
		/// Hosts the given panel in this item's drop-down and copies the panel's size at
		/// construction, without following later size changes.
		/// </summary>
		public SmallImageListMenuItem(ImageListControl panel)
		{
			this.AutoSize = false;
			this.Tag = true;
			this.Margin = this.Padding = new Padding(1);
			host = new ToolStripControlHost(panel);
			host.AutoSize = false;
			this.DropDownItems.Add(host);
			this.Size = panel.Size;
		}
	}

	/// <summary>
	/// Drop-down that hosts an ImageListControl filling its client area and passes the panel's
	/// clicks on as its own ImageClicked.
	/// </summary>
	public class SmallImageListWindow : ToolStripDropDown
	{
		ToolStripControlHost controlHost;
		private ImageListControl imageListPanel = new ImageListControl();

		public ImageListControl ImageListPanel { get { return this.imageListPanel; } }

		public SmallImageListWindow()
		{
			this.TabStop = true;
			this.Margin = this.Padding = new Padding(1);
			this.AutoSize = false;

			imageListPanel.Dock = DockStyle.Fill;
			imageListPanel.Location = new Point(0, 0);

			imageListPanel.ImageClicked += (s, e) =>
			{
				if (imageClicked != null)
				{
					imageClicked(this, null);
				}
			};
			controlHost = new ToolStripControlHost(imageListPanel);
			controlHost.AutoSize = false;
			Items.Add(controlHost);
			// Default drop-down size; OnResize fits the hosted panel to it.
			this.Size = new Size(172, 220);
		}

		/// <summary>
		/// The grid's CheckedItem, which is the icon under the pointer when the click was made.
		/// </summary>
		public ImageItemInfo SelectedImageItem
		{
			get
			{
				return this.imageListPanel.CheckedItem;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Skips resizes that arrive before the constructor has assigned controlHost.
			if (controlHost != null)
			{
				// Host is 2px narrower and 3px shorter than the client area, leaving room for the
				// border.
				controlHost.Size = new Size(ClientRectangle.Width - 2, ClientRectangle.Height - 3);
			}
		}

		event EventHandler imageClicked;
		/// <summary>
		/// Internal, so only code in this assembly, such as SmallImageListToolStripItem,
		/// subscribes.
		/// </summary>
		internal event EventHandler ImageClicked
		{
			add { imageClicked += value; }
			remove { imageClicked -= value; }
		}
	}

	public enum ColorPickMode
	{
		Background,
		Outline,
		Font,
		FontBackground,
		None,
	}

	/// <summary>
	/// Implementers supply a title, the control to display and an icon, all read-only.
	/// </summary>
	public interface IControlView
	{
		string Title { get; }
		Control Control { get; }
		Image Icon { get; }
	}
}
