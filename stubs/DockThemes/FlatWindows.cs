// Stands in for DockPanelSuite's VS2015 themes (package DockPanelSuite.ThemeVS2015, not served here):
// dock windows, the auto-hide window, the splitters, and the drag-and-drop dock indicators and outline.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>A dock window whose gaps show the theme's background.</summary>
    internal sealed class FlatDockWindow : DockWindow
    {
        public FlatDockWindow(DockPanel dockPanel, DockState dockState) : base(dockPanel, dockState) { }

        protected override void OnPaintBackground(PaintEventArgs e)
            => FlatDraw.Fill(e.Graphics, FlatVS2015ThemeBase.PaletteOf(DockPanel).MainWindowActive.Background, ClientRectangle);
    }

    /// <summary>
    /// The window an auto-hidden content slides out in: its splitter lies on the side facing the
    /// documents, and the active pane fills the rest.
    /// </summary>
    internal sealed class FlatAutoHideWindow : DockPanel.AutoHideWindowControl
    {
        private readonly Timer _track;

        public FlatAutoHideWindow(DockPanel dockPanel) : base(dockPanel)
        {
            // DockPanelSuite slides the window back once the mouse leaves it unless its pane is
            // "activated", and under Mono no pane ever is (focus tracking is off there). So on Mono
            // the library's timer is swapped for an idle one, and this window's own timer slides it
            // back only when the mouse is away AND the focus is outside it, as on Windows.
            if (System.Type.GetType("Mono.Runtime") == null) return;
            var field = typeof(DockPanel.AutoHideWindowControl).GetField("m_timerMouseTrack",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (!(field?.GetValue(this) is Timer libraryTimer)) return;
            libraryTimer.Dispose();
            field.SetValue(this, new Timer());
            _track = new Timer { Interval = 800 };
            _track.Tick += Track_Tick;
        }

        protected override void OnActiveContentChanged(System.EventArgs e)
        {
            base.OnActiveContentChanged(e);
            if (_track != null) _track.Enabled = ActiveContent != null;
        }

        private void Track_Tick(object sender, System.EventArgs e)
        {
            if (IsDisposed || ActiveContent == null) { _track.Enabled = false; return; }
            if (ContainsFocus || Control.MouseButtons != MouseButtons.None) return;
            Point onPanel = DockPanel.PointToClient(Control.MousePosition);
            bool overStrip = DockPanel.ClientRectangle.Contains(onPanel) && !DockPanel.DockArea.Contains(onPanel);
            if (!overStrip && !ClientRectangle.Contains(PointToClient(Control.MousePosition)))
                ActiveContent = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _track?.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            DockStyle dock;
            switch (DockState)
            {
                case DockState.DockLeftAutoHide: dock = DockStyle.Right; break;
                case DockState.DockRightAutoHide: dock = DockStyle.Left; break;
                case DockState.DockTopAutoHide: dock = DockStyle.Bottom; break;
                case DockState.DockBottomAutoHide: dock = DockStyle.Top; break;
                default: dock = DockStyle.None; break;
            }
            if (m_splitter.Dock != dock) m_splitter.Dock = dock;

            base.OnLayout(levent);

            if (ActivePane != null)
            {
                ActivePane.Bounds = DisplayingRectangle;
                // Other auto-hidden panes share this window; only the active one shows.
                foreach (Control c in Controls)
                    if (c is DockPane pane && pane != ActivePane && pane.Visible) pane.Visible = false;
                if (!ActivePane.Visible) ActivePane.Visible = true;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
            => FlatDraw.Fill(e.Graphics, FlatVS2015ThemeBase.PaletteOf(DockPanel).ToolWindowBorder, ClientRectangle);
    }

    /// <summary>The splitter of a dock window or of the auto-hide window: drag it to resize.</summary>
    internal sealed class FlatWindowSplitter : SplitterBase
    {
        private readonly ISplitterHost _host;

        public FlatWindowSplitter(ISplitterHost host)
        {
            _host = host;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        protected override int SplitterSize
            => _host.IsDockWindow ? _host.DockPanel.Theme.Measures.SplitterSize : _host.DockPanel.Theme.Measures.AutoHideSplitterSize;

        protected override void StartDrag()
            => _host.DockPanel.BeginDrag(_host, ((Control)_host).RectangleToScreen(Bounds));

        protected override void OnPaint(PaintEventArgs e)
            => FlatDraw.Fill(e.Graphics, FlatVS2015ThemeBase.PaletteOf(_host.DockPanel).MainWindowActive.Background, ClientRectangle);
    }

    /// <summary>The splitter between two panes nested in one dock window.</summary>
    internal sealed class FlatPaneSplitter : DockPane.SplitterControlBase
    {
        public FlatPaneSplitter(DockPane pane) : base(pane)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        protected override void OnPaint(PaintEventArgs e)
            => FlatDraw.Fill(e.Graphics, FlatVS2015ThemeBase.PaletteOf(DockPane.DockPanel).MainWindowActive.Background, ClientRectangle);
    }

    /// <summary>While a window is dragged: a tinted form over the place it would dock to.</summary>
    internal sealed class FlatDockOutline : DockOutlineBase
    {
        private DragForm _form;

        protected override void OnShow()
        {
            Rectangle r = Target();
            if (r.IsEmpty) { OnClose(); return; }
            if (_form == null || _form.IsDisposed)
            {
                _form = new DragForm { BackColor = SystemColors.Highlight, Opacity = 0.4 };
                _form.Bounds = r;
                _form.Show(false);
            }
            _form.Bounds = r;
        }

        protected override void OnClose()
        {
            if (_form == null) return;
            _form.Close();
            _form.Dispose();
            _form = null;
        }

        private Rectangle Target()
        {
            if (!FloatWindowBounds.IsEmpty) return FloatWindowBounds;
            if (DockTo is DockPane pane)
            {
                Rectangle r = pane.RectangleToScreen(pane.ClientRectangle);
                return ContentIndex != -1 ? r : Part(r, Dock, 0.5);
            }
            if (DockTo is DockPanel panel)
            {
                Rectangle area = panel.RectangleToScreen(FlagFullEdge ? panel.DockArea : panel.DocumentWindowBounds);
                return Part(area, Dock, 0.25);
            }
            return Rectangle.Empty;
        }

        private static Rectangle Part(Rectangle r, DockStyle dock, double share)
        {
            int w = (int)(r.Width * share), h = (int)(r.Height * share);
            switch (dock)
            {
                case DockStyle.Left: return new Rectangle(r.X, r.Y, w, r.Height);
                case DockStyle.Right: return new Rectangle(r.Right - w, r.Y, w, r.Height);
                case DockStyle.Top: return new Rectangle(r.X, r.Y, r.Width, h);
                case DockStyle.Bottom: return new Rectangle(r.X, r.Bottom - h, r.Width, h);
                default: return r;
            }
        }
    }

    /// <summary>One of the five buttons at the edges and centre of the dock panel while dragging.</summary>
    internal sealed class FlatPanelIndicator : Control, DockPanel.IPanelIndicator
    {
        private const int Extent = 32;
        private readonly DockStyle _style;
        private readonly ThemeBase _theme;
        private DockStyle _status;

        public FlatPanelIndicator(DockStyle style, ThemeBase theme)
        {
            _style = style;
            _theme = theme;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            Bounds = new Rectangle(0, 0, Extent, Extent);
        }

        public DockStyle Status
        {
            get => _status;
            set { if (_status != value) { _status = value; Invalidate(); } }
        }

        public DockStyle HitTest(Point pt) => Visible && RectangleToScreen(ClientRectangle).Contains(pt) ? _style : DockStyle.None;

        protected override void OnPaint(PaintEventArgs e) => FlatIndicatorPaint.Button(e.Graphics, ClientRectangle, _style, _status == _style, _theme);
    }

    /// <summary>The cross of five buttons over a pane while dragging.</summary>
    internal sealed class FlatPaneIndicator : Control, DockPanel.IPaneIndicator
    {
        private const int Cell = 30;
        private readonly ThemeBase _theme;
        private DockStyle _status;
        private GraphicsPath _path;

        public FlatPaneIndicator(ThemeBase theme)
        {
            _theme = theme;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            Bounds = new Rectangle(0, 0, Cell * 3, Cell * 3);
        }

        private static Rectangle CellOf(DockStyle s)
        {
            switch (s)
            {
                case DockStyle.Top: return new Rectangle(Cell, 0, Cell, Cell);
                case DockStyle.Bottom: return new Rectangle(Cell, Cell * 2, Cell, Cell);
                case DockStyle.Left: return new Rectangle(0, Cell, Cell, Cell);
                case DockStyle.Right: return new Rectangle(Cell * 2, Cell, Cell, Cell);
                default: return new Rectangle(Cell, Cell, Cell, Cell);
            }
        }

        private static readonly DockStyle[] Styles = { DockStyle.Top, DockStyle.Bottom, DockStyle.Left, DockStyle.Right, DockStyle.Fill };

        public GraphicsPath DisplayingGraphicsPath
        {
            get
            {
                if (_path == null)
                {
                    _path = new GraphicsPath();
                    foreach (var s in Styles) _path.AddRectangle(CellOf(s));
                }
                return _path;
            }
        }

        public DockStyle Status
        {
            get => _status;
            set { if (_status != value) { _status = value; Invalidate(); } }
        }

        public DockStyle HitTest(Point pt)
        {
            if (!Visible) return DockStyle.None;
            Point client = PointToClient(pt);
            foreach (var s in Styles)
                if (CellOf(s).Contains(client)) return s;
            return DockStyle.None;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            foreach (var s in Styles)
                FlatIndicatorPaint.Button(e.Graphics, CellOf(s), s, _status == s, _theme);
        }
    }

    internal static class FlatIndicatorPaint
    {
        /// <summary>
        /// Each indicator button is a flat filled square with a one-pixel border and one direction
        /// glyph, and the hot button swaps the fill and glyph colours. DockPanelSuite's VS2015
        /// theme instead draws its dock indicators from images made by its image service.
        /// </summary>
        public static void Button(Graphics g, Rectangle r, DockStyle style, bool hot, ThemeBase theme)
        {
            var t = (theme?.ColorPalette ?? FlatVS2015ThemeBase.PaletteOf(null)).DockTarget;
            FlatDraw.Fill(g, hot ? t.GlyphArrow : t.ButtonBackground, r);
            using (var pen = new Pen(t.ButtonBorder)) g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
            FlatGlyph glyph;
            switch (style)
            {
                case DockStyle.Left: glyph = FlatGlyph.Left; break;
                case DockStyle.Right: glyph = FlatGlyph.Right; break;
                case DockStyle.Top: glyph = FlatGlyph.Up; break;
                case DockStyle.Bottom: glyph = FlatGlyph.Down; break;
                default: glyph = FlatGlyph.Fill; break;
            }
            FlatDraw.Glyph(g, glyph, r, hot ? t.ButtonBackground : t.GlyphArrow);
        }
    }
}
