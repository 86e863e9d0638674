/*
 * Tests ImageListControl on a shown form: adding images from a file, bytes, a stream or an Image;
 * height following the rows at a given width; presses raising ImageClicked; and the tool strip and
 * menu wrappers that host a list in a drop-down. The asserted heights fix the layout at 4 pixels
 * plus 20 per row.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Unvell.UIControls;
using Xunit;

public class ImageListControlTests : IDisposable
{
	readonly Form form = new Form { Width = 400, Height = 300 };
	/// <summary>
	/// At width 84, four images fit in a row.
	/// </summary>
	readonly ImageListControl list = new ImageListControl { Dock = DockStyle.None, Width = 84 };

	public ImageListControlTests()
	{
		form.Controls.Add(list);
		form.Show();
	}

	public void Dispose()
	{
		form.Dispose();
	}

	static byte[] Png()
	{
		using (var image = new Bitmap(16, 16))
		using (var ms = new MemoryStream())
		{
			image.Save(ms, ImageFormat.Png);
			return ms.ToArray();
		}
	}

	static void AddImages(ImageListControl list, int count)
	{
		// Casting null to Type picks the overload whose third parameter is a Type.
		for (int i = 0; i < count; i++) list.AddImage("Image " + i, new Bitmap(16, 16), (Type)null);
	}

	[Fact]
	public void AddImageFromEachSource()
	{
		string path = Path.GetTempFileName();
		try
		{
			File.WriteAllBytes(path, Png());
			Assert.Equal("File", list.AddImage("File", path).Tooltip);
			Assert.NotNull(list.AddImage("Bytes", Png(), null));
			Assert.NotNull(list.AddImage("Stream", new MemoryStream(Png()), null));
			Assert.NotNull(list.AddImage("Image", new Bitmap(16, 16), (Type)null));
			// The four images fit in one row: 4 + 20 = 24.
			Assert.Equal(24, list.Height);

			// Bytes that are not an image add nothing and return null.
			Assert.Null(list.AddImage("Text", new byte[] { 1, 2, 3 }, null));
			Assert.Equal(24, list.Height);
		}
		finally
		{
			File.Delete(path);
		}
	}

	[Fact]
	public void HeightFollowsRows()
	{
		AddImages(list, 9);
		// Nine images at four per row make three rows.
		Assert.Equal(4 + 3 * 20, list.Height);

		list.Width = 20;
		// At width 20 no image fits in a row, so the height drops to 0.
		Assert.Equal(0, list.Height);
	}

	/// <summary>
	/// With four per row, (10, 50) hits column 0 of row 2, which is index 8. (30, 50) would be
	/// index 9, past the nine images, so no event is raised.
	/// </summary>
	[Fact]
	public void PressOnImageRaisesImageClicked()
	{
		AddImages(list, 9);
		int clicked = 0;
		list.ImageClicked += (s, e) => clicked++;

		Mouse.Send(list, "OnMouseDown", MouseButtons.Left, new Point(10, 50));
		Assert.Equal(1, clicked);
		Assert.Equal(8, list.SelectedIndex);
		Assert.Equal("Image 8", list.CheckedItem.Tooltip);

		Mouse.Send(list, "OnMouseDown", MouseButtons.Left, new Point(30, 50));
		Assert.Equal(1, clicked);
	}

	/// <summary>
	/// On the strip item, x = 30 hits its second image. A press near the right edge opens the drop
	/// panel, and choosing from that panel checks the image, raises ImageClicked and hides the
	/// panel. The test disposes the drop panel together with the form.
	/// </summary>
	[Fact]
	public void ToolStripItemChecksImagesAndDropsDownPanel()
	{
		using (var strip = new ToolStrip())
		{
			var item = new SmallImageListToolStripItem();
			form.Disposed += (s, e) => item.DropPanel.Dispose();
			strip.Items.Add(new ToolStripButton("Go"));
			strip.Items.Add(item);
			form.Controls.Add(strip);
			for (int i = 0; i < 3; i++) item.AddImage("Strip " + i, new Bitmap(16, 16), (Type)null);
			item.ImageListPanel.Width = 172;
			AddImages(item.ImageListPanel, 5);
			int clicked = 0;
			item.ImageClicked += (s, e) => clicked++;

			Mouse.Send(item, "OnMouseDown", MouseButtons.Left, new Point(30, 10));
			Assert.Equal(1, item.CheckedIndex);
			Assert.Equal("Strip 1", item.CheckedItem.Tooltip);
			Assert.Equal(1, clicked);

			item.CheckedIndex = 2;
			Assert.Equal("Strip 2", item.CheckedItem.Tooltip);

			Mouse.Send(item, "OnMouseDown", MouseButtons.Left, new Point(item.Width - 5, 10));
			Assert.True(item.DropPanel.Visible);

			Mouse.Send(item.ImageListPanel, "OnMouseDown", MouseButtons.Left, new Point(30, 10));
			Assert.Equal("Image 1", item.CheckedItem.Tooltip);
			Assert.Equal(2, clicked);
			Assert.False(item.DropPanel.Visible);
		}
	}

	/// <summary>
	/// The menu item hosts the given panel in its drop-down and shows it there.
	/// </summary>
	[Fact]
	public void MenuItemDropsDownPanel()
	{
		using (var menu = new MenuStrip())
		{
			var panel = new ImageListControl { Width = 172 };
			AddImages(panel, 5);
			var item = new SmallImageListMenuItem(panel);
			menu.Items.Add(item);
			form.Controls.Add(menu);

			item.ShowDropDown();
			Assert.True(item.DropDown.Visible);
			Assert.Same(item.DropDown, panel.Parent);
			Assert.True(panel.Visible);
			item.HideDropDown();
		}
	}
}
