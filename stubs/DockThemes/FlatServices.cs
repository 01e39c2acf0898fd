// Stands in for DockPanelSuite's VS2015 themes (package DockPanelSuite.ThemeVS2015, not served here):
// the painting service (cached pens and brushes), the image service (glyph bitmaps drawn in code)
// and the small glyph and text helpers the flat controls share.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal enum FlatGlyph { Close, Pin, Unpin, Option, List, Left, Right, Up, Down, Fill }

    internal static class FlatDraw
    {
        public static readonly bool OnMono = System.Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Under Mono DockPanelSuite activates a content without focusing it; a click on its tab
        /// focuses it here, as the library does on Windows, and slides back a shown auto-hide
        /// window that is not this content's (the content may be disabled and refuse the focus).
        /// </summary>
        public static void ActivateOnMono(IDockContent content)
        {
            var form = content?.DockHandler.Form;
            if (!OnMono || form == null || form.IsDisposed) return;
            var panel = content.DockHandler.DockPanel;
            if (panel != null && panel.ActiveAutoHideContent != null && panel.ActiveAutoHideContent != content
                && !DockHelper.IsDockStateAutoHide(content.DockHandler.DockState))
                panel.ActiveAutoHideContent = null;
            if (!form.Visible || form.ContainsFocus) return;
            if (!form.SelectNextControl(null, true, true, true, true)) form.Focus();
        }

        public const TextFormatFlags TextFlags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter
            | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;

        public static void Fill(Graphics g, Color color, Rectangle r)
        {
            using (var b = new SolidBrush(color)) g.FillRectangle(b, r);
        }

        public static void Text(Graphics g, string text, Font font, Rectangle r, Color color)
        {
            if (r.Width > 0 && r.Height > 0)
                TextRenderer.DrawText(g, text ?? string.Empty, font, r, color, TextFlags);
        }

        public static int TextWidth(string text, Font font)
            => TextRenderer.MeasureText(text ?? string.Empty, font, new Size(int.MaxValue, int.MaxValue), TextFlags).Width;

        public static void Icon(Graphics g, Icon icon, int x, int y)
        {
            if (icon == null) return;
            try { g.DrawIcon(icon, new Rectangle(x, y, 16, 16)); }
            catch (System.Exception) { /* a broken icon must not stop the tab from painting */ }
        }

        /// <summary>Draws a small glyph centred in r (about 8 px across).</summary>
        public static void Glyph(Graphics g, FlatGlyph glyph, Rectangle r, Color color)
        {
            var old = g.SmoothingMode;
            int cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
            using (var pen = new Pen(color, 1.6f))
            using (var brush = new SolidBrush(color))
            {
                switch (glyph)
                {
                    case FlatGlyph.Close:
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.DrawLine(pen, cx - 4, cy - 4, cx + 4, cy + 4);
                        g.DrawLine(pen, cx + 4, cy - 4, cx - 4, cy + 4);
                        break;
                    case FlatGlyph.Pin:      // pinned: a vertical pin
                        g.DrawRectangle(pen, cx - 2, cy - 5, 4, 6);
                        g.DrawLine(pen, cx - 4, cy + 1, cx + 4, cy + 1);
                        g.DrawLine(pen, cx, cy + 1, cx, cy + 5);
                        break;
                    case FlatGlyph.Unpin:    // auto-hidden: the pin lying down
                        g.DrawRectangle(pen, cx - 1, cy - 2, 6, 4);
                        g.DrawLine(pen, cx - 1, cy - 4, cx - 1, cy + 4);
                        g.DrawLine(pen, cx - 5, cy, cx - 1, cy);
                        break;
                    case FlatGlyph.Option:
                    case FlatGlyph.Down:
                        g.FillPolygon(brush, new[] { new Point(cx - 4, cy - 2), new Point(cx + 5, cy - 2), new Point(cx, cy + 3) });
                        break;
                    case FlatGlyph.List:
                        g.DrawLine(pen, cx - 4, cy - 4, cx + 4, cy - 4);
                        g.FillPolygon(brush, new[] { new Point(cx - 4, cy - 1), new Point(cx + 5, cy - 1), new Point(cx, cy + 4) });
                        break;
                    case FlatGlyph.Up:
                        g.FillPolygon(brush, new[] { new Point(cx - 5, cy + 3), new Point(cx + 5, cy + 3), new Point(cx, cy - 3) });
                        break;
                    case FlatGlyph.Left:
                        g.FillPolygon(brush, new[] { new Point(cx + 3, cy - 5), new Point(cx + 3, cy + 5), new Point(cx - 3, cy) });
                        break;
                    case FlatGlyph.Right:
                        g.FillPolygon(brush, new[] { new Point(cx - 3, cy - 5), new Point(cx - 3, cy + 5), new Point(cx + 3, cy) });
                        break;
                    case FlatGlyph.Fill:
                        g.DrawRectangle(pen, cx - 5, cy - 5, 10, 10);
                        g.FillRectangle(brush, cx - 5, cy - 5, 11, 3);
                        break;
                }
            }
            g.SmoothingMode = old;
        }
    }

    /// <summary>IPaintingService: pens and brushes kept per colour until CleanUp.</summary>
    internal sealed class FlatPaintingService : IPaintingService
    {
        private readonly Dictionary<(int, int), Pen> _pens = new Dictionary<(int, int), Pen>();
        private readonly Dictionary<int, SolidBrush> _brushes = new Dictionary<int, SolidBrush>();

        public Pen GetPen(Color color, int thickness = 1)
        {
            var key = (color.ToArgb(), thickness);
            if (!_pens.TryGetValue(key, out var pen)) _pens[key] = pen = new Pen(color, thickness);
            return pen;
        }

        public SolidBrush GetBrush(Color color)
        {
            int key = color.ToArgb();
            if (!_brushes.TryGetValue(key, out var brush)) _brushes[key] = brush = new SolidBrush(color);
            return brush;
        }

        public void CleanUp()
        {
            foreach (var p in _pens.Values) p.Dispose();
            foreach (var b in _brushes.Values) b.Dispose();
            _pens.Clear();
            _brushes.Clear();
        }
    }

    /// <summary>IImageService: each image is a glyph drawn once into a bitmap in the palette's colours.</summary>
    internal sealed class FlatImageService : IImageService
    {
        private readonly DockPanelColorPalette _p;
        private readonly Dictionary<string, Bitmap> _cache = new Dictionary<string, Bitmap>();

        public FlatImageService(DockPanelColorPalette palette) { _p = palette; }

        private Bitmap Make(string key, FlatGlyph glyph, Color fore, Color back, int size = 16)
        {
            if (_cache.TryGetValue(key, out var bmp)) return bmp;
            bmp = new Bitmap(size, size);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(back);
                FlatDraw.Glyph(g, glyph, new Rectangle(0, 0, size, size), fore);
            }
            return _cache[key] = bmp;
        }

        private Bitmap Indicator(string key, FlatGlyph glyph)
            => Make("ind" + key, glyph, _p.DockTarget.GlyphArrow, _p.DockTarget.ButtonBackground, 32);

        private Bitmap Caption(string key, FlatGlyph glyph, bool active, bool hover)
            => Make("cap" + key + active + hover, glyph,
                active ? _p.ToolWindowCaptionActive.Button : _p.ToolWindowCaptionInactive.Button,
                hover ? _p.ToolWindowCaptionButtonActiveHovered.Background
                      : (active ? _p.ToolWindowCaptionActive.Background : _p.ToolWindowCaptionInactive.Background));

        private Bitmap Tab(string key, TabPalette tab, bool hover)
            => Make("tab" + key + hover, FlatGlyph.Close, tab.Button, hover ? _p.TabUnselectedHovered.Background : tab.Background);

        /// <summary>
        /// All four pane-diamond images are the same filled-square glyph, each cached under its own
        /// key. The library ships a distinct picture for each of them.
        /// </summary>
        public Bitmap Dockindicator_PaneDiamond => Indicator("diamond", FlatGlyph.Fill);
        public Bitmap Dockindicator_PaneDiamond_Fill => Indicator("fill", FlatGlyph.Fill);
        public Bitmap Dockindicator_PaneDiamond_Hotspot => Indicator("hot", FlatGlyph.Fill);
        public Bitmap DockIndicator_PaneDiamond_HotspotIndex => Indicator("hotindex", FlatGlyph.Fill);
        public Image DockIndicator_PanelBottom => Indicator("bottom", FlatGlyph.Down);
        public Image DockIndicator_PanelFill => Indicator("pfill", FlatGlyph.Fill);
        public Image DockIndicator_PanelLeft => Indicator("left", FlatGlyph.Left);
        public Image DockIndicator_PanelRight => Indicator("right", FlatGlyph.Right);
        public Image DockIndicator_PanelTop => Indicator("top", FlatGlyph.Up);

        public Bitmap DockPane_Close => Caption("close", FlatGlyph.Close, false, false);
        public Bitmap DockPane_List => Caption("list", FlatGlyph.List, false, false);
        public Bitmap DockPane_Dock => Caption("dock", FlatGlyph.Pin, false, false);
        public Bitmap DockPaneActive_AutoHide => Caption("autohide", FlatGlyph.Unpin, true, false);
        public Bitmap DockPane_Option => Caption("option", FlatGlyph.Option, false, false);
        public Bitmap DockPane_OptionOverflow => Caption("overflow", FlatGlyph.List, false, false);
        public Bitmap DockPaneActive_Close => Caption("close", FlatGlyph.Close, true, false);
        public Bitmap DockPaneActive_Dock => Caption("dock", FlatGlyph.Pin, true, false);
        public Bitmap DockPaneActive_Option => Caption("option", FlatGlyph.Option, true, false);
        /// <summary>
        /// Hover images take their background from the active-hovered palette even when the caption
        /// is inactive. The library uses its separate inactive-hovered caption-button colours for
        /// that case.
        /// </summary>
        public Bitmap DockPaneHover_Close => Caption("close", FlatGlyph.Close, false, true);
        public Bitmap DockPaneHover_List => Caption("list", FlatGlyph.List, false, true);
        public Bitmap DockPaneHover_Dock => Caption("dock", FlatGlyph.Pin, false, true);
        public Bitmap DockPaneActiveHover_AutoHide => Caption("autohide", FlatGlyph.Unpin, true, true);
        public Bitmap DockPaneHover_Option => Caption("option", FlatGlyph.Option, false, true);
        public Bitmap DockPaneHover_OptionOverflow => Caption("overflow", FlatGlyph.List, false, true);
        /// <summary>
        /// Each Press image uses the same key and colours as the matching ActiveHover image, so
        /// both properties return one shared bitmap. The library draws pressed caption buttons in
        /// its own pressed-button colours.
        /// </summary>
        public Bitmap DockPanePress_Close => Caption("close", FlatGlyph.Close, true, true);
        public Bitmap DockPanePress_List => Caption("list", FlatGlyph.List, true, true);
        public Bitmap DockPanePress_Dock => Caption("dock", FlatGlyph.Pin, true, true);
        public Bitmap DockPanePress_AutoHide => Caption("autohide", FlatGlyph.Unpin, true, true);
        public Bitmap DockPanePress_Option => Caption("option", FlatGlyph.Option, true, true);
        public Bitmap DockPanePress_OptionOverflow => Caption("overflow", FlatGlyph.List, true, true);
        public Bitmap DockPaneActiveHover_Close => Caption("close", FlatGlyph.Close, true, true);
        public Bitmap DockPaneActiveHover_Dock => Caption("dock", FlatGlyph.Pin, true, true);
        public Bitmap DockPaneActiveHover_Option => Caption("option", FlatGlyph.Option, true, true);

        public Image TabActive_Close => Tab("active", _p.TabSelectedActive, false);
        public Image TabInactive_Close => Tab("inactive", _p.TabSelectedInactive, false);
        public Image TabLostFocus_Close => Tab("lost", _p.TabSelectedInactive, false);
        public Image TabHoverActive_Close => Tab("active", _p.TabSelectedActive, true);
        public Image TabHoverInactive_Close => Tab("inactive", _p.TabSelectedInactive, true);
        public Image TabHoverLostFocus_Close => Tab("lost", _p.TabSelectedInactive, true);
        /// <summary>
        /// Pressed tab close images reuse the hover key, so each is the same bitmap as the matching
        /// TabHover image. The library gives pressed tab buttons their own colours.
        /// </summary>
        public Image TabPressActive_Close => Tab("active", _p.TabSelectedActive, true);
        public Image TabPressInactive_Close => Tab("inactive", _p.TabSelectedInactive, true);
        public Image TabPressLostFocus_Close => Tab("lost", _p.TabSelectedInactive, true);
    }
}
