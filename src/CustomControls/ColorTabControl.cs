using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorvoRo.CustomControls
{
    /// <summary>
    /// This custom control allows us to make the tab control completely themed, so we set the
    /// background colors of the tab header to be the same as our theme. This lets us set the
    /// background colors of the tab header to dark colors, and if they are the selected tabs, we
    /// can set the foreground to be completely something meaninful.
    /// This also allows us to make the TabPage backgrounds a different color that is included in
    /// the header of the tab. i.e. the header is 1 color, the rest of the tab page is another
    /// In order to fill the tab page background, we need to know when a control is added via the
    /// designer, and when the tab page resizes. If the tab page resizes, we have to resize the
    /// tabpage heaeder region to cover the entire tab page header...this prevents shapes like
    /// this:
    /// 
    ///      ________
    ///     |        \
    ///     |         \??
    ///     |          \
    /// ????|___________\
    /// ???????????????????????
    /// 
    /// where we have the tab (top left) and the tab page (bottom, right)
    /// 
    /// either way, the goal of this control is to fully theme the tab control - and that also
    /// means all the tabs (the header row of the control) are all the same color as well, and
    /// prevents that from being the control's defalt color.
    /// 
    /// -----------------------------------------------------------------------
    /// </summary>
    public partial class ColorTabControl : TabControl
    {
        /// <summary>
        /// when drawing a tab page, we want to make sure they are all the same (or not)
        /// so, anytime we set this TabPageBackColor, we set the backing field and set
        /// every tabpage if it exists backcolor to this value.
        /// </summary>
        public Color TabPageBackColor
        {
            get { return _TabPageBackColor; }
            // Pushes the color onto pages that already exist; pages added later get it from
            // OnControlAdded.
            set { _TabPageBackColor = value; SetTabPageBackgroundColor(_TabPageBackColor); this.Refresh(); }
        }
        public Color TabHeaderBackColor
        {
            get { return _TabHeaderBackColor; }
            set { _TabHeaderBackColor = value; this.Refresh(); }
        }
        public Color TabHeaderSelectedBackColor
        {
            get { return _TabHeaderSelectedBackColor; }
            set { _TabHeaderSelectedBackColor = value; this.Refresh(); }
        }
        public Color TabHeaderForeColor
        {
            get { return _TabHeaderForeColor; }
            set { _TabHeaderForeColor = value; this.Refresh(); }
        }
        public Color TabHeaderSelectedForeColor
        {
            get { return _TabHeaderSelectedForeColor; }
            set { _TabHeaderSelectedForeColor = value; this.Refresh(); }
        }
        private Color _TabPageBackColor = Control.DefaultBackColor;
        private Color _TabHeaderBackColor = Control.DefaultBackColor;
        private Color _TabHeaderSelectedBackColor = Control.DefaultBackColor;
        private Color _TabHeaderForeColor = Color.Black;
        private Color _TabHeaderSelectedForeColor = Color.Black;
        private readonly System.Collections.Generic.Dictionary<TabPage, Color> _TabHeaderColors = new System.Collections.Generic.Dictionary<TabPage, Color>();

        /// <summary>
        /// Gives one tab's header a colour of its own, drawn whether or not it is selected; null
        /// takes it back to the header colours.
        /// </summary>
        public void AddTabHeaderColor(TabPage page, Color? color)
        {
            if (color.HasValue) { _TabHeaderColors[page] = color.Value; }
            else { _TabHeaderColors.Remove(page); }
            this.Invalidate();
        }

        public ColorTabControl()
        {
            InitializeComponent();
            // Owner drawing makes OnDrawItem run for each tab. With any other mode, the override
            // below hands drawing back to the base class.
            this.DrawMode = TabDrawMode.OwnerDrawFixed;

            if (this.Parent != null)
            {
                TabPageBackColor = this.Parent.BackColor;
            }
        }

        /// <summary>
        /// Given a color, go change all the tabpage backcolors to this bc value. We only call this
        /// when the TabPageBackColor is set.
        /// </summary>
        /// <param name="bc">bc color to use</param>
        private void SetTabPageBackgroundColor(Color bc)
        {
            foreach (var v in this.TabPages)
            {
                (v as TabPage).BackColor = bc;
            }
        }

        /// <summary>
        /// override for when a control is added to the TabControl...if we are adding a control, we
        /// need to make sure that the backcolor of the new control is the same as ours.
        /// </summary>
        /// <param name="e">event args</param>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Tab pages arrive as child controls, so each new page takes the current page color
            // here, after the base handler has run.
            e.Control.BackColor = this._TabPageBackColor;
        }

        /// <summary>
        /// Override the OnDrawItem method to draw our item differently
        /// </summary>
        /// <param name="e">event args</param>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (this.DrawMode == TabDrawMode.OwnerDrawFixed)
            {
                ColorTabControl thisControl = this;
                TabPage       tp     = thisControl.TabPages[e.Index];
                bool          IsOpen = false;
                Color         BC     = thisControl._TabHeaderBackColor;
                Color         OpenMarkerColor = Color.Orange;
                // These defaults stay whenever e.State is not exactly None or Selected. State is a
                // flags value and the switch matches whole values only.
                Color         FC     = Color.Black;

                Color         TabPageColor = _TabPageBackColor;
                Rectangle     TabRect = new Rectangle(e.Bounds.Location, e.Bounds.Size);//where the tab is
                // The 15 by 15 marker sits at the tab's top-left corner, and the text starts at
                // the same point, so the text is drawn over it.
                Rectangle     IconRect = new Rectangle(e.Bounds.Location, new Size(15, 15));
                Rectangle     TextRect = new Rectangle(e.Bounds.Location, e.Bounds.Size);
                string        txt     = tp.Text;

                // A page whose Tag reads "True", either as bool true or as that exact string, gets
                // the orange marker.
                if ((tp.Tag?.ToString() ?? "") == true.ToString())
                {
                    IsOpen = true;
                }

                //draw the color for the tab in differenct situations. The DrawItemState is where we
                //store the state of the current tab in the header.
                switch (e.State)
                {
                    case DrawItemState.None:
                        BC = thisControl._TabHeaderBackColor;
                        FC = this._TabHeaderForeColor;
                        break;
                    case DrawItemState.Selected:
                        BC = thisControl._TabHeaderSelectedBackColor;
                        FC = this._TabHeaderSelectedForeColor;
                        break;
                }
                if (_TabHeaderColors.TryGetValue(tp, out Color HC)) { BC = HC; }

                // The brushes are made for each draw call and disposed at the end of this branch.
                SolidBrush sbBack = new SolidBrush(BC);
                SolidBrush sbOpenMarker = new SolidBrush(OpenMarkerColor);
                SolidBrush sbFore = new SolidBrush(FC);
                SolidBrush sbTabPage = new SolidBrush(TabPageColor);

                // Fills the whole tab bounds first so no default header color shows around the
                // text.
                e.Graphics.FillRectangle(sbBack, TabRect);

                if ( IsOpen)
                {
                    //draw an orange circle in the top left corner of the tab header
                    e.Graphics.FillEllipse(sbOpenMarker, IconRect);
                }

                e.Graphics.DrawString(txt, e.Font, sbFore, TextRect);
                //we want to fill in the remainder of the tabpages to be the same as the tabpage
                //color, so we get the rectangle of the last tab. add the width of that tab to the
                //x bounds of that tab rect to get the new rectangle, then use height
                Rectangle LastTabRect = thisControl.GetTabRect(thisControl.TabPages.Count - 1);
                // This strip runs from the right edge of the last tab to the control's right side,
                // one pixel taller than the tabs. It is painted in the page color so the empty
                // header area matches the pages. Example: a last tab ending at 240 in a control
                // whose Right is 361 gives a strip 121 wide. The strip is repainted on every tab's
                // draw.
                Rectangle wholeRect = new Rectangle(LastTabRect.Right, 0, thisControl.Right - LastTabRect.Right,  LastTabRect.Height + 1);
                e.Graphics.FillRectangle(sbTabPage, wholeRect);

                //cleanup
                sbBack.Dispose();
                sbOpenMarker.Dispose();
                sbFore.Dispose();
                sbTabPage.Dispose();
            }
            else
            {
                base.OnDrawItem(e);
            }
        }
    }
}
