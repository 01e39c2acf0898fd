// Stands in for DockPanelSuite's VS2015 themes (package DockPanelSuite.ThemeVS2015, not served here):
// the auto-hide strip along the dock panel's edges: one tab per auto-hidden content (icon and
// text, the text turned on the left and right edges); a click on a tab slides its window in.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal sealed class FlatAutoHideStrip : AutoHideStripBase
    {
        private const int Pad = 6, IconSize = 16, Gap = 4, TabGap = 4, LineWidth = 4;
        private static readonly DockState[] Sides =
            { DockState.DockTopAutoHide, DockState.DockBottomAutoHide, DockState.DockLeftAutoHide, DockState.DockRightAutoHide };
        private IDockContent _hover;

        private sealed class FlatTab : Tab
        {
            public FlatTab(IDockContent content) : base(content) { }
            public Rectangle Bounds;
            public DockState Side;
        }

        public FlatAutoHideStrip(DockPanel panel) : base(panel)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.OptimizedDoubleBuffer, true);
        }

        private DockPanelColorPalette Palette => FlatVS2015ThemeBase.PaletteOf(DockPanel);

        protected override int MeasureHeight() => System.Math.Max(22, Font.Height + 8);

        protected override Tab CreateTab(IDockContent content) => new FlatTab(content);

        protected override void OnRefreshChanges()
        {
            // The strip spans the whole dock panel and relies on its Region to show only the
            // edges. Mono ignores a child control's Region, so the strip is kept below the dock
            // windows (which lie inside the edges) and stays visible only where they leave room.
            var parent = Parent;
            if (parent != null && parent.Controls.GetChildIndex(this) != parent.Controls.Count - 1)
                SendToBack();
            // Mono's libgdiplus also drops turned text under a clip made from that Region.
            if (FlatDraw.OnMono && Region != null) Region = null;
            LayoutTabs();
            Invalidate();
        }

        private static bool Vertical(DockState side)
            => side == DockState.DockLeftAutoHide || side == DockState.DockRightAutoHide;

        private IEnumerable<FlatTab> AllTabs()
        {
            foreach (var side in Sides)
                foreach (Pane pane in GetPanes(side))
                    foreach (Tab tab in pane.AutoHideTabs)
                        if (tab is FlatTab ft) yield return ft;
        }

        /// <summary>Places the tabs of each side one after another along that side's strip.</summary>
        private void LayoutTabs()
        {
            foreach (var side in Sides)
            {
                Rectangle strip = GetTabStripRectangle(side);
                bool vertical = Vertical(side);
                int pos = vertical ? strip.Y : strip.X;
                foreach (Pane pane in GetPanes(side))
                {
                    foreach (Tab tab in pane.AutoHideTabs)
                    {
                        if (!(tab is FlatTab ft)) continue;
                        var h = ft.Content.DockHandler;
                        int len = Pad + FlatDraw.TextWidth(h.TabText, Font) + Pad + (h.Icon != null ? IconSize + Gap : 0);
                        ft.Side = side;
                        ft.Bounds = vertical ? new Rectangle(strip.X, pos, strip.Width, len)
                                             : new Rectangle(pos, strip.Y, len, strip.Height);
                        pos += len + TabGap;
                    }
                    pos += TabGap;
                }
            }
        }

        protected override Rectangle GetTabBounds(Tab tab) => (tab as FlatTab)?.Bounds ?? Rectangle.Empty;

        protected override IDockContent HitTest(Point point)
        {
            LayoutTabs();
            foreach (var tab in AllTabs())
                if (tab.Bounds.Contains(point)) return tab.Content;
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            LayoutTabs();
            var p = Palette;
            var g = e.Graphics;
            FlatDraw.Fill(g, p.MainWindowActive.Background, ClientRectangle);

            foreach (var tab in AllTabs())
            {
                bool hot = tab.Content == _hover || tab.Content == DockPanel.ActiveAutoHideContent;
                var pal = hot ? p.AutoHideStripHovered : p.AutoHideStripDefault;
                Rectangle r = tab.Bounds;
                FlatDraw.Fill(g, pal.Background, r);

                // The coloured line lies on the edge of the tab that faces the documents.
                Rectangle line;
                switch (tab.Side)
                {
                    case DockState.DockLeftAutoHide: line = new Rectangle(r.Right - LineWidth, r.Y, LineWidth, r.Height); break;
                    case DockState.DockRightAutoHide: line = new Rectangle(r.X, r.Y, LineWidth, r.Height); break;
                    case DockState.DockTopAutoHide: line = new Rectangle(r.X, r.Bottom - LineWidth, r.Width, LineWidth); break;
                    default: line = new Rectangle(r.X, r.Y, r.Width, LineWidth); break;
                }
                FlatDraw.Fill(g, pal.Border, line);

                var h = tab.Content.DockHandler;
                Icon icon = h.Icon;
                if (Vertical(tab.Side))
                {
                    int y = r.Y + Pad;
                    int cx = r.X + (r.Width - (tab.Side == DockState.DockLeftAutoHide ? LineWidth : -LineWidth)) / 2;
                    int textY = y + (icon != null ? IconSize + Gap : 0);
                    // Text turned a quarter clockwise: drawn in a rotated frame.
                    var state = g.Save();
                    g.TranslateTransform(cx + Font.Height / 2, textY);
                    g.RotateTransform(90);
                    using (var brush = new SolidBrush(pal.Text))
                    using (var format = new StringFormat(StringFormatFlags.NoWrap))
                        g.DrawString(h.TabText ?? string.Empty, Font, brush, new RectangleF(0, 0, r.Bottom - textY, Font.Height), format);
                    g.Restore(state);
                    if (icon != null) FlatDraw.Icon(g, icon, cx - IconSize / 2, y);
                }
                else
                {
                    int x = r.X + Pad;
                    int top = tab.Side == DockState.DockTopAutoHide ? r.Y : r.Y + LineWidth;
                    int height = r.Height - LineWidth;
                    if (icon != null) { FlatDraw.Icon(g, icon, x, top + (height - IconSize) / 2); x += IconSize + Gap; }
                    FlatDraw.Text(g, h.TabText, Font, new Rectangle(x, top, r.Right - x, height), pal.Text);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            var content = HitTest(e.Location);
            if (e.Button == MouseButtons.Left && content != null && DockPanel.ActiveAutoHideContent == content)
                FlatDraw.ActivateOnMono(content);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var hover = HitTest(e.Location);
            if (hover != _hover) { _hover = hover; Invalidate(); }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            if (_hover != null) { _hover = null; Invalidate(); }
        }
    }
}
