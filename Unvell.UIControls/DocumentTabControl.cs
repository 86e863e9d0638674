/*
 * Draws a horizontal strip of overlapping document tabs, each optionally tied to an IControlView,
 * with a new-tab button after the last tab and two scroll buttons at the right edge. Tabs keep
 * absolute pixel bounds. Inserting, renaming, removing and scrolling each shift the following tabs
 * and newTabRect by the same amount, so the layout stays consistent without a full relayout. The
 * mouse handlers share state fields: a press selects a tab and then flags a close-button press,
 * starts a drag or opens the context menu; a move tracks either a drop index or hover state; a
 * release either clears the flag or moves the dragged tab by removing and reinserting it.
 * Selection lives both in each tab's IsSelected flag and in selectedTabIndex, which insert and
 * remove adjust so it keeps naming the same tab.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Unvell.UIControls.Properties;
using Unvell.Common;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Unvell.UIControls
{
	public class DocumentTabControl : Control
	{
		/// <summary>
		/// Adjacent tabs overlap by this many pixels, because each tab starts tabSpace before the
		/// previous one's right edge; every layout shift therefore uses width minus tabSpace.
		/// </summary>
		private static readonly int tabSpace = 10;

		private Timer timer;
		private bool scrollRight;
		private bool scrollLeft;
		/// <summary>
		/// Tab set by the latest SelectTab call; OnMouseMove and OnMouseUp treat it as the tab
		/// being dragged, and RemoveTab clears it when that tab goes.
		/// </summary>
		private DocumentTab currentTab;
		/// <summary>
		/// Set when a left press lands on a close button or on empty space; while it is set,
		/// OnMouseMove ignores input and OnMouseUp skips drag handling. It is cleared on mouse up,
		/// mouse leave or focus loss.
		/// </summary>
		private bool isCloseButtonPress;
		private DocumentTab hoverTab;
		private DocumentTab lastHoverTab;
		private bool isCloseHover;
		private bool isLastCloseHover;
		private bool isNewTabHover;
		private bool oldNewTabHover;
		private int selectedTabIndex;

		private Button scrollLeftButton = new Button
		{
			Size = new Size(16, 16),
			FlatStyle = FlatStyle.Flat,
			BackColor = SystemColors.Control
		};

		private Button scrollRightButton = new Button
		{
			Size = new Size(16, 16),
			FlatStyle = FlatStyle.Flat,
			BackColor = SystemColors.Control
		};

		private List<DocumentTab> tabs = new List<DocumentTab>();

		/// <summary>
		/// Drop position during a drag: -1 means none, tabs.Count means after the last tab, and any
		/// other value means before the tab at that index.
		/// </summary>
		private int currentHoverIndex = -1;
		private int lastHoverIndex = -1;

		/// <summary>
		/// Kept 5 px past the last tab's right edge: it starts at x=15 and each insert shifts it by
		/// width - tabSpace, so after one 90 px tab at 0 it sits at x=95.
		/// </summary>
		private Rectangle newTabRect = new Rectangle(15, 4, 16, 16);

		#region Constructors
		/// <summary>
		/// Create new instance of DocumentTabControl object.
		/// </summary>
		public DocumentTabControl()
		{
			// Painting to a back buffer keeps the frequent Invalidate calls from timer ticks and
			// drags from flickering.
			this.DoubleBuffered = true;

			Controls.Add(scrollLeftButton);
			Controls.Add(scrollRightButton);

			scrollLeftButton.MouseDown += new MouseEventHandler(scrollLeftButton_MouseDown);
			scrollRightButton.MouseDown += new MouseEventHandler(scrollRightButton_MouseDown);


			// Releasing either scroll button stops the timer, so scrolling lasts only while the
			// button is held.
			scrollLeftButton.MouseUp += (s, e) =>
				{
					scrollLeft = false;
					timer.Enabled = false;
				};

			scrollRightButton.MouseUp += (s, e) =>
			{
				scrollRight = false;
				timer.Enabled = false;
			};

			scrollLeftButton.Paint += (s, e) =>
			{
				GraphicsToolkit.FillTriangle(e.Graphics, 10, new Point(scrollLeftButton.Width / 2 + 1 , scrollLeftButton.Height / 2), GraphicsToolkit.TriangleDirection.Left);
			};

			scrollRightButton.Paint += (s, e) =>
			{
				GraphicsToolkit.FillTriangle(e.Graphics, 10, new Point(scrollRightButton.Width / 2 - 2, scrollRightButton.Height / 2), GraphicsToolkit.TriangleDirection.Right);
			};


			// At a 10 ms interval each tick moves every tab by up to 10 px, which gives continuous
			// scrolling while a button is held.
			timer = new Timer();
			timer.Enabled = false;
			timer.Interval = 10;
			timer.Tick += new EventHandler(timer_Tick);
		}
		#endregion

		#region Scroll Support

		private void timer_Tick(object sender, EventArgs e)
		{
			// First and Last would throw on an empty list, so with no tabs the timer just stops.
			if (tabs.Count == 0)
			{
				scrollRight = false;
				scrollLeft = false;
				timer.Enabled = false;
				return;
			}

			if (scrollRight)
			{
				var lastTab = tabs.Last();
                // Moves all tabs 10 px left while the last tab's right edge lies beyond 50 px left
                // of the scroll-left button; once it is inside that limit, scrolling stops.
                if (lastTab.Bound.Right > scrollLeftButton.Left - 50)
                {
                    lock (tabs) tabs.ForEach(t => t.Offset(-10));
                    newTabRect.Offset(-10, 0);
                    this.Invalidate();
                }
                else
                {
                    scrollRight = false;
                    timer.Enabled = false;
                    return;
                }
			}
			else if (scrollLeft)
			{
				var firstTab = tabs.First();
				if (firstTab.Bound.Left < 0)
				{
					// The step is capped at 10 px but shrinks so the first tab stops exactly at
					// x=0; a first tab at -25 moves 10, 10, then 5 px.
					int delta = -firstTab.Bound.Left;
					if (delta > 10) delta = 10;
					lock (tabs) tabs.ForEach(t => t.Offset(delta));
					newTabRect.Offset(delta, 0);
					this.Invalidate();
				}
				else
				{
					scrollLeft = false;
					timer.Enabled = false;
					return;
				}
			}
			else
			{
				this.timer.Enabled = false;
			}
		}

		void scrollRightButton_MouseDown(object sender, MouseEventArgs e)
		{
			scrollRight = true;
			this.timer.Enabled = true;
		}

		void scrollLeftButton_MouseDown(object sender, MouseEventArgs e)
		{
			scrollLeft = true;
			this.timer.Enabled = true;
		}

		/// <summary>
		/// When the document tab resized
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnResize(EventArgs e)
		{
			// The buttons sit 35 and 20 px from the right edge and are vertically centred (16 px
			// high, hence -8); OnPaint clips tabs 40 px short of the right edge to leave room for
			// them.
			scrollLeftButton.Location = new Point(
				this.ClientRectangle.Right - 35, 
				this.ClientRectangle.Top + this.ClientRectangle.Height / 2 - 8);
            scrollRightButton.Location = new Point(
				this.ClientRectangle.Right - 20,
				this.ClientRectangle.Top + this.ClientRectangle.Height / 2 - 8);


			base.OnResize(e);

			this.Invalidate();
		}

        #endregion // Scroll Support

        #region Tab Manipulate

        /// <summary>
        /// Every AddTab overload inserts at index 0, so the newest tab appears leftmost.
        /// </summary>
        public void AddTab(string text)
        {
            AddTab(text, null);
        }

        public void AddTab(string text, Image image)
        {
            InsertTab(0, text, image);
        }

        /// <summary>
        /// Title and Icon are read only here; a later title change needs UpdateTabText(view).
        /// </summary>
        public void AddTab(IControlView view)
        {
            DocumentTab tab = InsertTab(0, view.Title, view.Icon);
            tab.View = view;
        }

        /// <summary>
        /// Measures in the bold variant of the control's font with typographic formatting and adds
        /// 2 px; it draws on a Graphics made from the window handle.
        /// </summary>
        private int GetStringWidth(string str)
        {
            using (Graphics g = Graphics.FromHwnd(this.Handle))
            using (var sf = new StringFormat(StringFormat.GenericTypographic))
            using (var font = new Font(this.Font, FontStyle.Bold))
            {
                return (int)g.MeasureString(str, font, this.ClientRectangle.Width, sf).Width + 2;
            }
        }

        internal void InsertTab(int index, DocumentTab tab)
        {
            // At index 0 the new tab takes the first tab's current left, so a tab added while
            // scrolled lines up with the scrolled strip, and an empty list starts at 0; otherwise
            // it starts tabSpace before the previous tab's right edge.
            int left = (index <= 0 || (index - 1) >= tabs.Count)
                ? (tabs.Count == 0 ? 0 : tabs[0].Bound.Left)
                : (tabs[index - 1].Bound.Right - tabSpace);

            Size size = new Size(100, this.ClientRectangle.Height);

			size.Width = this.GetStringWidth(tab.Text);
			// Width is the measured text plus 50 px of padding, or 60 with an image; text
			// measuring 40 px gives a 90 px tab.
			size.Width += tab.Image == null ? 50 : 60;

            tab.Bound = new Rectangle(left, this.ClientRectangle.Top, size.Width, size.Height);

            tab.UpdateUI();

			tabs.Insert(index, tab);

			// The selected index, where it names a tab, follows that tab past the inserted one.
			if (index <= selectedTabIndex && selectedTabIndex < tabs.Count - 1) selectedTabIndex++;

			// Later tabs move right by the new width minus the overlap: adding a 110 px tab at
			// index 0 in front of a tab at 0 moves that tab to 100, overlapping by 10.
			for (int i = index + 1; i < tabs.Count; i++)
			{
				tabs[i].Offset(size.Width - tabSpace);
			}

			newTabRect.Offset(size.Width - tabSpace, 0);

			Invalidate();
		}

		internal DocumentTab InsertTab(int index, string text, Image image)
		{
			DocumentTab tab = new DocumentTab { Text = text, Image = image };
			this.InsertTab(index, tab);

			return tab;
		}

        public void UpdateTabChangedState(int index, bool isChanged)
        {
            DocumentTab tab = (index >= 0 && index < tabs.Count) ? tabs[index] : null;
            if (tab != null)
            {
                this.UpdateTabChangedState(tab, isChanged);
            }
        }

        public void UpdateTabChangedState(IControlView view, bool isChanged)
        {
            DocumentTab tab = this.tabs.FirstOrDefault(t => t.View == view);
            if (tab != null)
            {
                this.UpdateTabChangedState(tab, isChanged);
            }
        }

        /// <summary>
        /// Only a change of state alters the text, so repeated calls with the same flag never stack
        /// or strip extra asterisks; the asterisk goes through UpdateTabText so the tab width
        /// follows it.
        /// </summary>
        internal void UpdateTabChangedState(DocumentTab tab, bool isChanged)
        {
            if (isChanged)
            {
                if (!tab.IsChanged)
                {
                    tab.IsChanged = true;
                    this.UpdateTabText(tab, tab.Text + "*");
                }
            }
            else
            {
                if (tab.IsChanged)
                {
                    tab.IsChanged = false;
                    string tabText = tab.Text;
                    // The asterisk is stripped only when present, since the text may have been
                    // replaced through UpdateTabText while the tab was marked.
                    if (tabText.EndsWith("*")) tabText = tabText.Substring(0, tabText.Length - 1);
                    this.UpdateTabText(tab, tabText);
                }
            }
        }

        public void UpdateTabText(IControlView view)
        {
            UpdateTabText(view, view.Title);
        }

        public void UpdateTabText(IControlView view, string text)
        {
            DocumentTab tab = this.tabs.FirstOrDefault(t => t.View == view);
            if (tab != null)
            {
                this.UpdateTabText(tab, text);
            }
        }

        /// <summary>
        /// The tab keeps its location and only its width changes; the difference is applied to each
        /// later tab and to newTabRect, so growing from 90 to 100 px moves them 10 px right.
        /// </summary>
        internal void UpdateTabText(DocumentTab tab, string text)
        {
            int index = tabs.IndexOf(tab);
            Size size = new Size(100, tab.Bound.Height);

            size.Width = this.GetStringWidth(text);
            size.Width += tab.Image == null ? 50 : 60;

            int oldTabWidth = tab.Bound.Width;
            tab.Bound = new Rectangle(tab.Bound.Location, size);

            tab.UpdateUI();

            tab.Text = text;

            for (int i = index + 1; i < tabs.Count; i++)
            {
                tabs[i].Offset(tab.Bound.Width - oldTabWidth);
            }

            newTabRect.Offset(tab.Bound.Width - oldTabWidth, 0);

            Invalidate();
        }

        public void RemoveTab(IControlView view)
        {
            DocumentTab tab = this.tabs.FirstOrDefault(t => t.View == view);
            if (tab != null)
            {
                this.RemoveTab(tab);
            }
        }

        internal void RemoveTab(DocumentTab tab)
        {
            this.RemoveTab(this.tabs.IndexOf(tab));
        }

        public void RemoveTab(int index)
        {
            DocumentTab tab = null;

            if (index >= 0 && index < this.tabs.Count)
            {
                tab = this.tabs[index];

                // Cleared so OnMouseMove and OnMouseUp stop treating the removed tab as the
                // dragged one.
                if (this.currentTab == tab) currentTab = null;

                lock (tabs) tabs.RemoveAt(index);

                // The selected index follows its tab; removing the selected tab leaves none selected.
                if (index < selectedTabIndex) selectedTabIndex--;
                else if (index == selectedTabIndex) selectedTabIndex = -1;

                // Later tabs close the gap by the removed width minus the overlap, the inverse of
                // the shift in InsertTab.
                for (int i = index; i < this.tabs.Count; i++)
                {
                    tabs[i].Offset(-tab.Bound.Width + tabSpace);
                }

                newTabRect.Offset(-tab.Bound.Width + tabSpace, 0);

                this.Invalidate();
            }
        }

		/// <summary>
		/// IControlView is an interface, so == here compares references.
		/// </summary>
		public bool HasViewExist(IControlView view)
		{
			return tabs.Any(t => t.View == view);
		}

        #endregion //Tab Manipulate

        #region Paint

        /// <summary>
		/// Paint event in windows forms.
		/// </summary>
		/// <param name="e">Paint event arguments.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			var g = e.Graphics;

			// The highlight is drawn before the icon so the icon stays on top, and both are drawn
			// before the clip is set.
			if (this.isNewTabHover)
			{
				g.FillRectangle(
					 SystemBrushes.GradientActiveCaption,
					 newTabRect);
				g.DrawRectangle(SystemPens.Highlight, newTabRect);
			}

			g.DrawImage(Resources.NewDocumentHS, newTabRect);

            lock (this.tabs)
            {
                Rectangle rc = this.ClientRectangle;

                // The clip leaves the rightmost 40 px free for the scroll buttons.
                var clip = new Rectangle(rc.Left, this.ClientRectangle.Top, this.ClientRectangle.Width - 40, this.ClientRectangle.Height);

                g.SetClip(clip);

                // Reverse order makes earlier tabs paint last and so overlap later ones; selected
                // tabs are drawn after all others so they sit on top.
                tabs.Where(t => !t.IsSelected && e.Graphics.IsVisible(t.Bound)).Reverse().ToList().ForEach(t => t.Draw(e.Graphics));

                this.SelectedTabs.Reverse().Where(t => e.Graphics.IsVisible(t.Bound)).ToList().ForEach(t => t.Draw(e.Graphics));

                // The drop marker is hidden at the dragged tab's own index and the index just
                // after it, since dropping there leaves the order unchanged; x is the target tab's
                // left edge or, past the end, the last tab's right edge.
                if (currentHoverIndex >= 0 && currentHoverIndex != tabs.IndexOf(currentTab) && currentHoverIndex != tabs.IndexOf(currentTab) + 1)
                {
                    int x = (currentHoverIndex >= tabs.Count ? this.tabs.Last().Bound.Right : tabs[currentHoverIndex].Bound.Left);
                    GraphicsToolkit.FillTriangle(g, 9, new Point(x, this.ClientRectangle.Top));
                }

                g.ResetClip();
            }
		}

        #endregion // Paint

        #region New Tab Events

        private EventHandler newTabClickHandler;

		/// <summary>
		/// Occurs when 'New Tab' button was clicked .
		/// </summary>
		public event EventHandler NewTabClick
		{
			// Handlers are kept in a private delegate field and invoked directly from OnMouseDown.
			add { this.newTabClickHandler = (EventHandler)Delegate.Combine(this.newTabClickHandler, value); }
			remove { this.newTabClickHandler = (EventHandler)Delegate.Remove(this.newTabClickHandler, value); }
        }

        #endregion // New Tab Events

        #region ContextMenu Supports

        /// <summary>
        /// Shown at the pointer's screen position after a right-click on a tab; when null, no menu
        /// appears.
        /// </summary>
        public ContextMenuStrip TabContextMenuStrip { set; get; }

        #endregion // ContextMenu Supports

        #region Mouse Events

        /// <summary>
		/// Event occur when mouse button pressed.
		/// </summary>
		/// <param name="e">Mouse event arguments.</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Taking focus here means a later loss of focus reaches OnLostFocus, which cancels
			// drag state.
			Focus();

			Point p = e.Location;

			// Any earlier drag state is cleared; a new drag starts only below, from a plain left
			// press on a tab.
			lastHoverIndex = -1;
			currentHoverIndex = -1;

			DocumentTab hitTab = GetDocumentTabByPoint(e.Location);
			if (hitTab != null)
			{
				// Selection happens for any button, so a right-click also selects the tab, sets
				// currentTab and fires TabSelected before the menu opens.
				SelectTab(hitTab);

				if (e.Button == MouseButtons.Left)
				{
					if (hitTab.CloseRect.Contains(p))
					{
						isCloseButtonPress = true;

                        // Handlers receive the index SelectTab just stored; the control does not
                        // remove the tab itself.
                        if (this.tabCloseButtonClickedHandler != null)
                            tabCloseButtonClickedHandler(this, new DocumentTabEventArgs(selectedTabIndex));

                    }
					else
					{
						// The drop index starts at the tab's own position, so the marker stays
						// hidden until the pointer crosses another tab's midpoint.
						currentHoverIndex = selectedTabIndex;
					}
				}
                else if (e.Button == MouseButtons.Right)
                {
                    Point location = this.PointToScreen(e.Location);
                    if (TabContextMenuStrip != null) TabContextMenuStrip.Show(location);
                }
			}
			else
			{
				if (e.Button == MouseButtons.Left)
				{
					// A left press on empty space also sets this flag, which keeps mouse moves
					// from running drag or hover logic until release.
					isCloseButtonPress = true;

					if (newTabRect.Contains(p) && newTabClickHandler != null)
					{
						// Handlers receive null as the event arguments.
						newTabClickHandler(this, null);
					}
				}
			}
		}

		/// <summary>
		/// Event occur when mouse move.
		/// </summary>
		/// <param name="e">Mouse event arguments.</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.isCloseButtonPress) return;

			if (e.Button == MouseButtons.Left)
			{
				if (currentTab != null)
				{
					var overTab = this.tabs.FirstOrDefault(t =>
						{
							// The drop index is the first tab whose midpoint lies right of the
							// pointer: for tabs spanning 0–90 and 80–190, x=100 passes midpoint 45
							// and stops at 135, giving index 1; past every midpoint it becomes
							// tabs.Count.
							return t.Bound.Right - t.Bound.Width / 2 > e.X;
						});

					if (overTab == null) currentHoverIndex = tabs.Count;
					else currentHoverIndex = this.tabs.IndexOf(overTab);

					if (currentHoverIndex != lastHoverIndex)
					{
						lastHoverIndex = currentHoverIndex;
						this.Invalidate();
					}
				}
			}
			else
			{
				// Reset first; it is set again below only when the pointer is over no tab.
				this.isNewTabHover = false;

				hoverTab = GetDocumentTabByPoint(e.Location);
				// Hover flags move from the previous tab to the new one only when the tab under
				// the pointer changes, so not every move repaints.
				if (this.lastHoverTab != this.hoverTab)
				{
					if (this.lastHoverTab != null)
					{
						this.lastHoverTab.IsHover = false;
						this.lastHoverTab.IsCloseHover = false;
					}

					if (hoverTab != null)
					{
						this.hoverTab.IsHover = true;
					}

					this.lastHoverTab = hoverTab;
					Invalidate();
				}

				if (this.hoverTab != null)
				{

					isCloseHover = this.hoverTab.CloseRect.Contains(e.Location);
					if (this.isLastCloseHover != this.isCloseHover)
					{
						this.hoverTab.IsCloseHover = this.isCloseHover;
						this.isLastCloseHover = this.isCloseHover;

						// update close button of last hover tab
						this.Invalidate(this.hoverTab.Bound);
					}
				}
				else
				{
					isNewTabHover = this.newTabRect.Contains(e.Location);
					if (oldNewTabHover != isNewTabHover)
					{
						oldNewTabHover = isNewTabHover;

						Rectangle rc = newTabRect;
						// Inflated by 2 px so the repaint also covers the outline drawn around the
						// button.
						rc.Inflate(2, 2);
						Invalidate(rc);
					}
				}
			}
		}

		/// <summary>
		/// Event occur when mouse button up.
		/// </summary>
		/// <param name="e">Mouse event arguments.</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
            if (isCloseButtonPress){
				isCloseButtonPress = false;
                return;
            }

            // A move happens only on a left-button release during a drag whose drop index differs
            // from the dragged tab's index.
            if (currentHoverIndex > -1 && this.currentTab != null
				&& e.Button == MouseButtons.Left
				&& this.currentHoverIndex != this.tabs.IndexOf(currentTab))
			{
				// Recorded because RemoveTab clears currentTab. Removing the tab shifts later
				// indices down, hence the decrement: dragging A out of A,B,C,D with drop index 3
				// leaves B,C,D and reinserts at 2, giving B,C,A,D. RemoveTab also resets
				// selectedTabIndex to -1, so it is set again afterwards.
				var ct = currentTab; // record current tab
				// calculate offset
				if (currentHoverIndex > tabs.IndexOf(ct)) currentHoverIndex--;

				// remove tab
				RemoveTab(ct);

				// insert tab to new location
				InsertTab(currentHoverIndex, ct);

				// update selected index
				selectedTabIndex = currentHoverIndex;

				// Clearing the drop index hides the marker at the next paint.
				currentHoverIndex = -1;
				Invalidate();
			}
			else
			{
				currentHoverIndex = -1;
				lastHoverIndex = -1;
			}
		}

		/// <summary>
		/// Event occur when mouse leave document tab control area.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnMouseLeave(EventArgs e)
		{
			// Forgetting the last hover tab makes the next move over a tab treat it as newly
			// entered.
			this.lastHoverTab = null;
			this.isLastCloseHover = false;

			isCloseButtonPress = false;

			if (isNewTabHover)
			{
				this.isNewTabHover = false;
				Invalidate();
			}

			if (this.hoverTab != null)
			{
				hoverTab.IsHover = false;
				
                Invalidate();
			}


			base.OnMouseLeave(e);
		}

		#endregion // Mouse Events

		#region Selection Support

		protected override void OnLostFocus(EventArgs e)
		{
			// Losing focus mid-drag abandons the drag: with the drop index cleared, OnMouseUp does
			// not move the tab.
			this.currentHoverIndex = -1;
			this.lastHoverIndex = -1;

			isCloseButtonPress = false;

			base.OnLostFocus(e);

		}

		private EventHandler<EventArgs> tabSelectedHandler;

		/// <summary>
		/// Occurs when a tab has been selected.
		/// </summary>
		public event EventHandler<EventArgs> TabSelected
		{
			add { this.tabSelectedHandler = (EventHandler<EventArgs>)Delegate.Combine(this.tabSelectedHandler, value); }
			remove { this.tabSelectedHandler = (EventHandler<EventArgs>)Delegate.Remove(this.tabSelectedHandler, value); }
		}

		private EventHandler<DocumentTabEventArgs> tabCloseButtonClickedHandler;

		/// <summary>
		/// Occurs when 'Close' button has been clicked on a specified tab.
		/// </summary>
		public event EventHandler<DocumentTabEventArgs> TabCloseButtonClicked
		{
			add { this.tabCloseButtonClickedHandler = (EventHandler<DocumentTabEventArgs>)Delegate.Combine(this.tabCloseButtonClickedHandler, value); }
			remove { this.tabCloseButtonClickedHandler = (EventHandler<DocumentTabEventArgs>)Delegate.Remove(this.tabCloseButtonClickedHandler, value); }
		}

        public void SelectTab(IControlView view)
        {
            SelectTab(this.tabs.FirstOrDefault(t => t.View == view));
        }

		internal void SelectTab(DocumentTab tab)
		{
			SelectTab(tab, false);

			// The two-argument form does not repaint, hence the Invalidate here.
			this.Invalidate();
		}

		/// <summary>
		/// With isAppended the tab joins the existing selection; otherwise it becomes the only
		/// selected tab. Either way it becomes currentTab and selectedTabIndex, and TabSelected
		/// fires with null arguments. A null tab with isAppended false deselects every tab and sets
		/// the index to -1.
		/// </summary>
		internal void SelectTab(DocumentTab tab, bool isAppended)
		{
			if (isAppended)
			{
				tab.IsSelected = true;
			}
			else
			{
				lock (tabs) tabs.ForEach(t => t.IsSelected = (t == tab));
            }

			selectedTabIndex = this.tabs.IndexOf(tab);
			this.currentTab = tab;

			if (this.tabSelectedHandler != null) this.tabSelectedHandler(this, null);
        }

        /// <summary>
        /// Evaluated lazily, so each enumeration reflects the current IsSelected flags.
        /// </summary>
        internal IEnumerable<DocumentTab> SelectedTabs
        {
            get
            {
                return this.tabs.Where(t => t.IsSelected);
            }
        }

		private DocumentTab GetDocumentTabByPoint(Point p)
		{
			using (Graphics g = Graphics.FromHwnd(this.Handle))
			{
				// Hit testing follows the paint order in reverse: selected tabs first, then for
				// the others the first match in the list, as earlier tabs are painted on top.
				var tab = SelectedTabs.Reverse().FirstOrDefault(t => t.HitTest(p, g));
                if(tab == null)
				    tab = this.tabs.Except(SelectedTabs).FirstOrDefault(t => t.HitTest(p, g));
				return tab;
			}
		}

		public int SelectedTabIndex
		{
			get
			{
				return selectedTabIndex;
			}
			set
			{
				// Marks only the tab at value as selected, and an out-of-range value deselects
				// all; unlike SelectTab it neither changes currentTab nor raises TabSelected.
				if (selectedTabIndex != value)
				{
                    for (int i = 0; i < this.tabs.Count; i++)
                    {
                        tabs[i].IsSelected = (value == i);
                    }

                    selectedTabIndex = value;
					this.Invalidate();
				}
			}
		}

        public IControlView SelectedControlView
        {
            get
            {
                // Returns null when nothing is selected (index -1) or the index is out of range.
                if (selectedTabIndex < 0 || selectedTabIndex >= this.tabs.Count)
                {
                    return null;
                }
                else
                {
                    return this.tabs[selectedTabIndex].View;
                }
            }
            set
            {
                // A null value, or a view shown by no tab, leaves every tab deselected and the
                // index at -1; if several tabs share the view, all are marked selected and the
                // index names the last one.
                selectedTabIndex = -1;

                for (int i = 0; i < this.tabs.Count; i++)
                {
                    if (tabs[i].View != null && tabs[i].View == value)
                    {
                        selectedTabIndex = i;
                        tabs[i].IsSelected = true;
                    }
                    else
                    {
                        tabs[i].IsSelected = false;
                    }
                }

                this.Invalidate();
            }
        }


		#endregion // Selection Support
	}

	/// <summary>
	/// Document Tab event arguments
	/// </summary>
	public class DocumentTabEventArgs : EventArgs
	{
		/// <summary>
		/// Create instance of DocumentTabEventArgs object.
		/// </summary>
		/// <param name="tabIndex">Index of tabs</param>
		public DocumentTabEventArgs(int tabIndex)
		{
			// For TabCloseButtonClicked this is the index of the pressed tab, which SelectTab has
			// just made selected.
			this.TabIndex = tabIndex;
		}

		/// <summary>
		/// Index of tabs
		/// </summary>
		public int TabIndex { set; get; }
	}
}
