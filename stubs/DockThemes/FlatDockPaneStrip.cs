// Stands in for DockPanelSuite's VS2015 themes (package DockPanelSuite.ThemeVS2015, not served here):
// the tab strip of a dock pane. Documents get tabs on top (icon, text, close button); tool windows
// with more than one content get tabs at the bottom. Tabs shrink to fit instead of scrolling.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>
    /// No window-list or overflow button is drawn on this strip. The library's VS2015 strip has a
    /// window-list button that opens a menu of the pane's documents; here the only way to reach a
    /// document is through its tab.
    /// </summary>
    internal sealed class FlatDockPaneStrip : DockPaneStripBase
    {
        private const int Pad = 6, IconSize = 16, Gap = 4, CloseSize = 14, MinTab = 36, MaxTab = 240;
        private int _hover = -1;
        private bool _closeHover;
        private int _closePressed = -1;

        public FlatDockPaneStrip(DockPane pane) : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.OptimizedDoubleBuffer, true);
            pane.Enter += (s, e) => Invalidate();
            pane.Leave += (s, e) => Invalidate();
        }

        private bool IsDocument => Appearance == DockPane.AppearanceStyle.Document;
        private DockPanelColorPalette Palette => FlatVS2015ThemeBase.PaletteOf(DockPane.DockPanel);
        private bool ShowIcon => !IsDocument || DockPane.DockPanel.ShowDocumentIcon;

        protected override int MeasureHeight()
            => System.Math.Max(IsDocument ? 24 : 22, Font.Height + (IsDocument ? 10 : 8));

        /// <summary>
        /// This only repaints. The library's VS2015 strip changes which document tabs it shows so
        /// that the given content's tab comes into view.
        /// </summary>
        protected override void EnsureTabVisible(IDockContent content) => Invalidate();

        protected override void OnRefreshChanges()
        {
            LayoutTabs();
            Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            LayoutTabs();
            base.OnLayout(levent);
        }

        private bool HasClose(IDockContent c)
            => IsDocument && c.DockHandler.CloseButton && c.DockHandler.CloseButtonVisible;

        private int PreferredWidth(IDockContent c)
        {
            int w = Pad + FlatDraw.TextWidth(c.DockHandler.TabText, Font) + Pad;
            if (ShowIcon && c.DockHandler.Icon != null) w += IconSize + Gap;
            if (HasClose(c)) w += CloseSize + Gap;
            return System.Math.Min(MaxTab, System.Math.Max(MinTab, w));
        }

        /// <summary>Stores each tab's rectangle in Tab.Rectangle; too wide a row shrinks all tabs evenly.</summary>
        private void LayoutTabs()
        {
            int count = Tabs.Count;
            if (count == 0) return;
            var widths = new int[count];
            int total = 0;
            for (int i = 0; i < count; i++) total += widths[i] = PreferredWidth(Tabs[i].Content);
            int room = ClientSize.Width - 2;
            if (total > room && room > 0)
            {
                double scale = (double)room / total;
                for (int i = 0; i < count; i++) widths[i] = System.Math.Max(12, (int)(widths[i] * scale));
            }
            int x = 1, y = IsDocument ? 0 : 1;
            int h = IsDocument ? Height - 2 : Height - 1;
            for (int i = 0; i < count; i++)
            {
                Tabs[i].Rectangle = new Rectangle(x, y, widths[i], System.Math.Max(0, h));
                x += widths[i];
            }
        }

        protected override Rectangle GetTabBounds(Tab tab) => tab.Rectangle ?? Rectangle.Empty;

        protected override int HitTest(Point point)
        {
            LayoutTabs();
            for (int i = 0; i < Tabs.Count; i++)
                if (GetTabBounds(Tabs[i]).Contains(point)) return i;
            return -1;
        }

        private Rectangle CloseRect(Rectangle tab)
            => new Rectangle(tab.Right - Pad / 2 - CloseSize, tab.Y + (tab.Height - CloseSize) / 2, CloseSize, CloseSize);

        public override GraphicsPath GetOutline(int index)
        {
            var path = new GraphicsPath();
            if (index < 0 || index >= Tabs.Count) return path;
            LayoutTabs();
            Rectangle tab = RectangleToScreen(GetTabBounds(Tabs[index]));
            Rectangle pane = DockPane.RectangleToScreen(DockPane.ClientRectangle);
            path.AddRectangle(tab);
            path.AddRectangle(pane);
            return path;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            LayoutTabs();
            var p = Palette;
            var g = e.Graphics;
            FlatDraw.Fill(g, p.MainWindowActive.Background, ClientRectangle);
            bool paneActive = DockPane.IsActivated || DockPane.ContainsFocus || IsDocument && DockPane.IsActiveDocumentPane;
            Color selectedBack = paneActive ? p.TabSelectedActive.Background : p.TabSelectedInactive.Background;

            for (int i = 0; i < Tabs.Count; i++)
            {
                IDockContent c = Tabs[i].Content;
                Rectangle r = GetTabBounds(Tabs[i]);
                bool selected = DockPane.ActiveContent == c;
                bool hover = i == _hover;
                Color back, fore;
                if (IsDocument)
                {
                    if (selected) { back = selectedBack; fore = paneActive ? p.TabSelectedActive.Text : p.TabSelectedInactive.Text; }
                    else if (hover) { back = p.TabUnselectedHovered.Background; fore = p.TabUnselectedHovered.Text; }
                    else { back = p.TabUnselected.Background; fore = p.TabUnselected.Text; }
                }
                else
                {
                    if (selected) { var t = paneActive ? p.ToolWindowTabSelectedActive : p.ToolWindowTabSelectedInactive; back = t.Background; fore = t.Text; }
                    else if (hover) { back = p.ToolWindowTabUnselectedHovered.Background; fore = p.ToolWindowTabUnselectedHovered.Text; }
                    else { back = p.ToolWindowTabUnselected.Background; fore = p.ToolWindowTabUnselected.Text; }
                }
                FlatDraw.Fill(g, back, r);

                int x = r.X + Pad;
                Icon icon = c.DockHandler.Icon;
                if (ShowIcon && icon != null && r.Width >= IconSize + Pad * 2)
                {
                    FlatDraw.Icon(g, icon, x, r.Y + (r.Height - IconSize) / 2);
                    x += IconSize + Gap;
                }
                int right = r.Right - Pad;
                if (HasClose(c))
                {
                    Rectangle cr = CloseRect(r);
                    right = cr.X - Gap / 2;
                    if (selected || hover)
                    {
                        if (hover && _closeHover) FlatDraw.Fill(g, p.TabButtonSelectedActiveHovered.Background, cr);
                        FlatDraw.Glyph(g, FlatGlyph.Close, cr, fore);
                    }
                }
                FlatDraw.Text(g, c.DockHandler.TabText, Font, new Rectangle(x, r.Y, right - x, r.Height), fore);
            }

            // The line under document tabs, or over tool-window tabs, in the selected tab's colour.
            if (IsDocument)
                FlatDraw.Fill(g, selectedBack, new Rectangle(0, Height - 2, Width, 2));
            else
                FlatDraw.Fill(g, p.ToolWindowBorder, new Rectangle(0, 0, Width, 1));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int hover = HitTest(e.Location);
            bool closeHover = hover >= 0 && HasClose(Tabs[hover].Content) && CloseRect(GetTabBounds(Tabs[hover])).Contains(e.Location);
            if (hover != _hover || closeHover != _closeHover)
            {
                _hover = hover;
                _closeHover = closeHover;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            _hover = -1;
            _closeHover = false;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            int index = HitTest(e.Location);
            if (e.Button == MouseButtons.Left && index >= 0 && HasClose(Tabs[index].Content)
                && CloseRect(GetTabBounds(Tabs[index])).Contains(e.Location))
            {
                _closePressed = index;   // closed on mouse up, over the same button
                return;
            }
            _closePressed = -1;
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left && index >= 0 && index < Tabs.Count && DockPane.ActiveContent == Tabs[index].Content)
                FlatDraw.ActivateOnMono(Tabs[index].Content);
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            int pressed = _closePressed;
            _closePressed = -1;
            if (e.Button == MouseButtons.Left && pressed >= 0 && pressed < Tabs.Count
                && HitTest(e.Location) == pressed && CloseRect(GetTabBounds(Tabs[pressed])).Contains(e.Location))
            {
                TryCloseTab(pressed);
            }
        }
    }
}
