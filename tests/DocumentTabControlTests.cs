/*
 * Exercises DocumentTabControl on a shown form, using xUnit's fresh test-class instance per test,
 * so each test starts with an empty strip. The private tabs list is read through reflection to
 * check order, text and bounds. Mouse.Send calls the control's protected mouse handlers to press
 * tab bodies, close boxes, the new-tab button and the scroll buttons. Together the assertions fix
 * the layout: the newest tab sits at index 0 with its left edge at 0, and each later tab begins 10
 * pixels before the previous tab's right edge. Parallel runs are turned off, so shown forms and
 * the message pumping are handled one test at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Unvell.UIControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DocumentTabControlTests : IDisposable
{
	class View : IControlView
	{
		public string Title { get; set; }
		public Control Control { get; set; }
		public Image Icon { get; set; }
	}

	/// <summary>
	/// The form's width bounds the tab strip; the scroll test relies on its ten tabs not fitting.
	/// </summary>
	readonly Form form = new Form { Width = 700, Height = 200 };
	readonly DocumentTabControl tabControl = new DocumentTabControl { Dock = DockStyle.Top, Height = 30 };

	public DocumentTabControlTests()
	{
		form.Controls.Add(tabControl);
		form.Show();
	}

	public void Dispose()
	{
		form.Dispose();
	}

	/// <summary>
	/// Returns the control's own list object, so each read shows the state after the latest action.
	/// </summary>
	List<DocumentTab> Tabs
	{
		get
		{
			return (List<DocumentTab>)typeof(DocumentTabControl)
				.GetField("tabs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tabControl);
		}
	}

	/// <summary>
	/// A point inside the tab, away from its close box, used for presses on the tab itself.
	/// </summary>
	static Point Body(DocumentTab tab) { return new Point(tab.Bound.Left + 30, tab.Bound.Top + 15); }

	static Point CloseBox(DocumentTab tab)
	{
		// Centre of the tab's close box.
		return new Point(tab.CloseRect.Left + tab.CloseRect.Width / 2, tab.CloseRect.Top + tab.CloseRect.Height / 2);
	}

	/// <summary>
	/// Covers the text, text-with-image and view overloads; a view's tab takes its Title as text.
	/// HasViewExist matches only views that were added.
	/// </summary>
	[Fact]
	public void AddTabPutsNewestInFront()
	{
		var view = new View { Title = "View" };
		tabControl.AddTab("Text");
		tabControl.AddTab("Image", new Bitmap(16, 16));
		tabControl.AddTab(view);

		Assert.Equal(new[] { "View", "Image", "Text" }, Tabs.Select(t => t.Text));
		Assert.Equal(0, Tabs[0].Bound.Left);
		Assert.Equal(Tabs[0].Bound.Right - 10, Tabs[1].Bound.Left);
		Assert.Equal(Tabs[1].Bound.Right - 10, Tabs[2].Bound.Left);
		Assert.True(tabControl.HasViewExist(view));
		Assert.False(tabControl.HasViewExist(new View { Title = "Other" }));
	}

	[Fact]
	public void ChangedStateAndRenameMoveLaterTabs()
	{
		var view = new View { Title = "Doc" };
		tabControl.AddTab("Last");
		tabControl.AddTab(view);
		// The front tab's width and the next tab's left edge serve as baselines for how far the
		// later tab moves.
		int width = Tabs[0].Bound.Width, left = Tabs[1].Bound.Left;

		// Marking the view and then index 0 both hit the same tab, yet only one "*" is added.
		tabControl.UpdateTabChangedState(view, true);
		tabControl.UpdateTabChangedState(0, true);
		Assert.Equal("Doc*", Tabs[0].Text);
		// The next tab shifts right by exactly the front tab's growth.
		Assert.Equal(left + Tabs[0].Bound.Width - width, Tabs[1].Bound.Left);

		tabControl.UpdateTabChangedState(view, false);
		Assert.Equal("Doc", Tabs[0].Text);
		Assert.Equal(left, Tabs[1].Bound.Left);

		tabControl.UpdateTabText(view, "A much longer title");
		Assert.Equal("A much longer title", Tabs[0].Text);
		Assert.True(Tabs[0].Bound.Width > width);
		Assert.Equal(left + Tabs[0].Bound.Width - width, Tabs[1].Bound.Left);
	}

	/// <summary>
	/// Removal by view and by index; the out-of-range indexes 5 and -1 change nothing, and the
	/// remaining tabs are packed again from 0.
	/// </summary>
	[Fact]
	public void RemoveTabMovesLaterTabsBack()
	{
		var view = new View { Title = "Middle" };
		tabControl.AddTab("Last");
		tabControl.AddTab(view);
		tabControl.AddTab("First");

		tabControl.RemoveTab(view);
		Assert.Equal(new[] { "First", "Last" }, Tabs.Select(t => t.Text));
		Assert.Equal(Tabs[0].Bound.Right - 10, Tabs[1].Bound.Left);

		tabControl.RemoveTab(5);
		tabControl.RemoveTab(-1);
		Assert.Equal(2, Tabs.Count);

		tabControl.RemoveTab(0);
		Assert.Equal("Last", Tabs.Single().Text);
		Assert.Equal(0, Tabs[0].Bound.Left);
	}

	/// <summary>
	/// Adding "Before" in front moves the selected tab from 0 to 1, and removing index 0 moves it
	/// back. Removing the selected tab leaves index -1 and a null view.
	/// </summary>
	[Fact]
	public void SelectedIndexFollowsItsTab()
	{
		var selected = new View { Title = "Selected" };
		tabControl.AddTab(new View { Title = "After" });
		tabControl.AddTab(selected);
		tabControl.SelectTab(selected);
		tabControl.AddTab("Before");
		Assert.Equal(1, tabControl.SelectedTabIndex);
		Assert.Same(selected, tabControl.SelectedControlView);

		tabControl.RemoveTab(0);
		Assert.Equal(0, tabControl.SelectedTabIndex);
		Assert.Same(selected, tabControl.SelectedControlView);

		tabControl.RemoveTab(selected);
		Assert.Equal(-1, tabControl.SelectedTabIndex);
		Assert.Null(tabControl.SelectedControlView);
	}

	/// <summary>
	/// A press and release on a tab body selects it and raises TabSelected once. SelectTab and the
	/// SelectedControlView setter both move the selection, and IsSelected follows.
	/// </summary>
	[Fact]
	public void ClickAndViewSelectTabs()
	{
		var first = new View { Title = "First" };
		var second = new View { Title = "Second" };
		tabControl.AddTab(second);
		tabControl.AddTab(first);
		int selected = 0;
		tabControl.TabSelected += (s, e) => selected++;

		Mouse.Send(tabControl, "OnMouseDown", MouseButtons.Left, Body(Tabs[1]));
		Mouse.Send(tabControl, "OnMouseUp", MouseButtons.Left, Body(Tabs[1]));
		Assert.Equal(1, selected);
		Assert.Equal(1, tabControl.SelectedTabIndex);
		Assert.Same(second, tabControl.SelectedControlView);

		tabControl.SelectTab(first);
		Assert.Equal(0, tabControl.SelectedTabIndex);

		tabControl.SelectedControlView = second;
		Assert.Equal(1, tabControl.SelectedTabIndex);
		Assert.True(Tabs[1].IsSelected);
		Assert.False(Tabs[0].IsSelected);
	}

	/// <summary>
	/// The close box press only reports the index; the tab is not removed here. The new-tab button
	/// is pressed 13 pixels past the last tab's right edge, and a right press on a tab shows the
	/// context menu.
	/// </summary>
	[Fact]
	public void PressesOnCloseBoxNewTabButtonAndRightButton()
	{
		tabControl.AddTab("Second");
		tabControl.AddTab("First");
		int closed = -1, newTab = 0;
		tabControl.TabCloseButtonClicked += (s, e) => closed = e.TabIndex;
		tabControl.NewTabClick += (s, e) => newTab++;

		Mouse.Send(tabControl, "OnMouseDown", MouseButtons.Left, CloseBox(Tabs[1]));
		Mouse.Send(tabControl, "OnMouseUp", MouseButtons.Left, CloseBox(Tabs[1]));
		Assert.Equal(1, closed);

		var newTabButton = new Point(Tabs[1].Bound.Right + 13, 12);
		Mouse.Send(tabControl, "OnMouseDown", MouseButtons.Left, newTabButton);
		Mouse.Send(tabControl, "OnMouseUp", MouseButtons.Left, newTabButton);
		Assert.Equal(1, newTab);

		using (var menu = new ContextMenuStrip())
		{
			menu.Items.Add("Close");
			tabControl.TabContextMenuStrip = menu;
			Mouse.Send(tabControl, "OnMouseDown", MouseButtons.Right, Body(Tabs[0]));
			Assert.True(menu.Visible);
			// The menu is closed before the using block disposes it.
			menu.Close();
		}
	}

	/// <summary>
	/// Dragging the front tab past the right edge of C moves it to the end; the strip is packed
	/// again from 0, and the dragged tab stays selected at its new index 2.
	/// </summary>
	[Fact]
	public void DragMovesTabToTheEnd()
	{
		tabControl.AddTab("C");
		tabControl.AddTab("B");
		tabControl.AddTab("A");
		var end = new Point(Tabs[2].Bound.Right + 5, 15);

		Mouse.Send(tabControl, "OnMouseDown", MouseButtons.Left, Body(Tabs[0]));
		Mouse.Send(tabControl, "OnMouseMove", MouseButtons.Left, end);
		Mouse.Send(tabControl, "OnMouseUp", MouseButtons.Left, end);

		Assert.Equal(new[] { "B", "C", "A" }, Tabs.Select(t => t.Text));
		Assert.Equal(0, Tabs[0].Bound.Left);
		Assert.Equal(Tabs[1].Bound.Right - 10, Tabs[2].Bound.Left);
		Assert.Equal(2, tabControl.SelectedTabIndex);
	}

	/// <summary>
	/// Ten tabs overflow the strip. The first two child controls are the scroll-left and
	/// scroll-right buttons. Scrolling right stops between 50 and 59 pixels left of the scroll-left
	/// button; scrolling left stops with the first tab back at 0.
	/// </summary>
	[Fact]
	public void HeldScrollButtonsMoveTabs()
	{
		for (int i = 0; i < 10; i++) tabControl.AddTab("Document " + i);
		var scrollLeftButton = tabControl.Controls[0];
		var scrollRightButton = tabControl.Controls[1];

		Hold(scrollRightButton, () => Tabs.Last().Bound.Right <= scrollLeftButton.Left - 50);
		Assert.InRange(Tabs.Last().Bound.Right, scrollLeftButton.Left - 59, scrollLeftButton.Left - 50);

		Hold(scrollLeftButton, () => Tabs[0].Bound.Left >= 0);
		Assert.Equal(0, Tabs[0].Bound.Left);
	}

	/// <summary>
	/// Presses the button, then pumps messages until done() holds or ten seconds pass, then pumps
	/// ten more times before releasing. The scroll moves only while messages are pumped.
	/// </summary>
	static void Hold(Control button, Func<bool> done)
	{
		Mouse.Send(button, "OnMouseDown", MouseButtons.Left, new Point(8, 8));

		var until = DateTime.Now.AddSeconds(10);
		while (!done() && DateTime.Now < until) Pump();
		// Held on a while longer, a scroll that does not stop at its end would show.
		for (int i = 0; i < 10; i++) Pump();

		Mouse.Send(button, "OnMouseUp", MouseButtons.Left, new Point(8, 8));
	}

	/// <summary>
	/// Sleeps 10 ms and then handles the queued messages, giving the held button time to move the
	/// tabs.
	/// </summary>
	static void Pump()
	{
		System.Threading.Thread.Sleep(10);
		Application.DoEvents();
	}
}
