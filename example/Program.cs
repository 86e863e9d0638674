/*
 * Builds a demo window that pairs a document tab strip with three ways of picking a shape: a tool
 * strip item with a drop-down panel, a menu item that opens an image panel, and a list docked at
 * the bottom. Each picker shows the chosen image's tooltip in the status bar. Tab events drive the
 * view panel: the new-tab button adds an untitled view, the close box or context menu removes one,
 * and every selection swaps the control shown in viewPanel. untitledCount and the tab control's
 * selection are the only state the handlers share.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Unvell.UIControls;
using Unvell.VisualTouch.Resource.Lang;

namespace Example
{
	/// <summary>
	/// A caller's document view: a text box under a title.
	/// </summary>
	class TextView : IControlView
	{
		/// <summary>
		/// Fills its parent; MainForm hooks its TextChanged to mark the tab as changed.
		/// </summary>
		private TextBox textBox = new TextBox { Multiline = true, Dock = DockStyle.Fill };

		public TextView(string title)
		{
			this.Title = title;
		}

		public string Title { get; private set; }
		public Control Control { get { return this.textBox; } }
		public Image Icon { get { return null; } }
	}

	class MainForm : Form
	{
		/// <summary>
		/// AddShapes indexes this table by shape number, so every from..to range passed to it must
		/// stay within its eight entries.
		/// </summary>
		private static readonly Color[] colors = { Color.Red, Color.Orange, Color.Gold, Color.Green,
			Color.Teal, Color.Blue, Color.Purple, Color.Gray };

		private DocumentTabControl tabControl = new DocumentTabControl { Dock = DockStyle.Top, Height = 30 };
		private Panel viewPanel = new Panel { Dock = DockStyle.Fill };
		private ToolStripStatusLabel statusLabel = new ToolStripStatusLabel(LangResource.ready);
		/// <summary>
		/// Pre-incremented in AddView, so the first view is numbered 1.
		/// </summary>
		private int untitledCount = 0;

		public MainForm()
		{
			this.Text = LangResource.designer;
			this.Size = new Size(640, 480);

			// Shapes 0 to 3 go on the strip item itself and 4 to 7 into its drop-down panel; the
			// panel's width sets how many fit in a row, and its height follows the rows, as the
			// list tests check.
			var stripItem = new SmallImageListToolStripItem { MoreText = LangResource.more };
			AddShapes(stripItem.AddImage, 0, 4);
			stripItem.ImageListPanel.Width = 172;
			AddShapes(stripItem.ImageListPanel.AddImage, 4, 8);
			stripItem.ImageClicked += (s, e) => ShowStatus(stripItem.CheckedItem);
			var toolStrip = new ToolStrip();
			toolStrip.Items.Add(stripItem);

			var menuPanel = new ImageListControl { Width = 172 };
			AddShapes(menuPanel.AddImage, 0, 8);
			var shapeMenu = new ToolStripMenuItem(LangResource.add_shape_menu);
			// Hiding the menu's drop-down after the click makes picking a shape close the menu as
			// an ordinary menu entry would.
			menuPanel.ImageClicked += (s, e) =>
			{
				ShowStatus(menuPanel.CheckedItem);
				shapeMenu.HideDropDown();
			};
			// The item paints nothing of its own: a click on its row opens the panel beside it.
			var imageMenuItem = new SmallImageListMenuItem(menuPanel);
			imageMenuItem.Click += (s, e) => imageMenuItem.ShowDropDown();
			shapeMenu.DropDownItems.Add(imageMenuItem);
			var menuStrip = new MenuStrip();
			menuStrip.Items.Add(shapeMenu);

			// A third picker, docked at the bottom, offering all eight shapes.
			var imageList = new ImageListControl { Dock = DockStyle.Bottom };
			AddShapes(imageList.AddImage, 0, 8);
			imageList.ImageClicked += (s, e) => ShowStatus(imageList.CheckedItem);

			var statusStrip = new StatusStrip();
			statusStrip.Items.Add(statusLabel);

			// Handlers work through the tab control's selection rather than holding indexes, since
			// indexes shift as tabs are added, removed or dragged.
			tabControl.NewTabClick += (s, e) => AddView();
			tabControl.TabCloseButtonClicked += (s, e) => RemoveTab(e.TabIndex);
			tabControl.TabSelected += (s, e) => ShowSelectedView();
			tabControl.TabContextMenuStrip = new ContextMenuStrip();
			// The context menu's Close acts on the selected tab.
			tabControl.TabContextMenuStrip.Items.Add(LangResource.close_menu, null,
				(s, e) => RemoveTab(tabControl.SelectedTabIndex));

			// Docked controls are laid out from the last added, so the top ones come last.
			this.Controls.Add(viewPanel);
			this.Controls.Add(imageList);
			this.Controls.Add(statusStrip);
			this.Controls.Add(tabControl);
			this.Controls.Add(toolStrip);
			this.Controls.Add(menuStrip);

			// AddTab puts each new tab in front and AddView selects it, so the tab left selected
			// is the last one added.
			AddView();
			AddView();
		}

		/// <summary>
		/// For each index i in [from, to), draws a 16x16 bitmap: an ellipse when i is even,
		/// otherwise a rectangle. Its tooltip is the shape's name plus the colour's name; for i = 5
		/// that gives a blue rectangle labelled with shape_rect and "Blue".
		/// </summary>
		private static void AddShapes(Func<string, Image, Type, ImageItemInfo> addImage, int from, int to)
		{
			for (int i = from; i < to; i++)
			{
				var image = new Bitmap(16, 16);
				// Only the Graphics and the brush are disposed; the bitmap is passed on to
				// addImage.
				using (var g = Graphics.FromImage(image))
				using (var b = new SolidBrush(colors[i]))
				{
					if (i % 2 == 0) g.FillEllipse(b, 1, 1, 14, 14); else g.FillRectangle(b, 2, 2, 12, 12);
				}
				addImage((i % 2 == 0 ? LangResource.shape_ellipse : LangResource.shape_rect) + " " + colors[i].Name,
					image, null);
			}
		}

		private void AddView()
		{
			var view = new TextView(LangResource.untitled + " " + (++untitledCount));
			// The handler captures the view, not a tab index, so it still marks the right tab
			// after the tabs shift.
			view.Control.TextChanged += (s, e) => tabControl.UpdateTabChangedState(view, true);
			tabControl.AddTab(view);
			tabControl.SelectTab(view);
		}

		/// <summary>
		/// Examples with tabs 0..2: closing selected tab 1 selects the tab now at index 1, the old
		/// tab 2; closing selected tab 2 leaves nothing at 2, so tab 1 is selected. If another tab
		/// was selected, both checks pass it by. The view is then shown directly, so the closed
		/// view's control leaves the panel.
		/// </summary>
		private void RemoveTab(int index)
		{
			tabControl.RemoveTab(index);
			// Closing the selected tab selects the one now at its index, else the one before it.
			if (tabControl.SelectedControlView == null) tabControl.SelectedTabIndex = index;
			if (tabControl.SelectedControlView == null) tabControl.SelectedTabIndex = index - 1;
			ShowSelectedView();
		}

		/// <summary>
		/// Shows only the selected view's control; with no tab left, the panel stays empty.
		/// </summary>
		private void ShowSelectedView()
		{
			viewPanel.Controls.Clear();
			if (tabControl.SelectedControlView != null)
			{
				viewPanel.Controls.Add(tabControl.SelectedControlView.Control);
			}
		}

		/// <summary>
		/// With no checked item, the status text is left as it was.
		/// </summary>
		private void ShowStatus(ImageItemInfo item)
		{
			if (item != null) statusLabel.Text = item.Tooltip;
		}
	}

	static class Program
	{
		/// <summary>
		/// Windows Forms needs the UI thread to be single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}
	}
}
