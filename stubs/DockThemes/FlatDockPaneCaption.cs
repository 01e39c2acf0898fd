// Stands in for DockPanelSuite's VS2015 themes (package DockPanelSuite.ThemeVS2015, not served here):
// the caption of a tool window: its title, and close and auto-hide (pin) buttons at the right.
using System.Drawing;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal sealed class FlatDockPaneCaption : DockPaneCaptionBase
    {
        private const int ButtonSize = 16, Pad = 5;
        private enum Button { None, Close, AutoHide }
        private Button _hover, _pressed;

        public FlatDockPaneCaption(DockPane pane) : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.OptimizedDoubleBuffer, true);
            // Under Mono DockPanelSuite never marks a pane activated, so the focus decides the look.
            pane.Enter += (s, e) => Invalidate();
            pane.Leave += (s, e) => Invalidate();
        }

        private bool Active => DockPane.IsActivated || DockPane.ContainsFocus;

        private DockPanelColorPalette Palette => FlatVS2015ThemeBase.PaletteOf(DockPane.DockPanel);

        protected override int MeasureHeight() => System.Math.Max(22, Font.Height + 8);

        protected override void OnRefreshChanges() => Invalidate();

        private bool CloseVisible
        {
            get
            {
                var c = DockPane.ActiveContent;
                return c != null && c.DockHandler.CloseButton && c.DockHandler.CloseButtonVisible;
            }
        }

        private bool AutoHideVisible
            => DockPane.ActiveContent != null && !DockPane.IsFloat
               && DockPane.IsDockStateValid(DockHelper.ToggleAutoHideState(DockPane.DockState));

        /// <summary>
        /// Only the close and auto-hide buttons are laid out and drawn here. The library's VS2015
        /// caption also has an options button, and this stub never shows it, even though the image
        /// service below still supplies its option bitmaps.
        /// </summary>
        private Rectangle ButtonRect(Button b)
        {
            int x = Width - Pad;
            if (CloseVisible) { x -= ButtonSize; if (b == Button.Close) return Rect(x); x -= 2; }
            if (AutoHideVisible) { x -= ButtonSize; if (b == Button.AutoHide) return Rect(x); x -= 2; }
            return b == Button.None ? new Rectangle(x, 0, 0, 0) : Rectangle.Empty;
        }

        private Rectangle Rect(int x) => new Rectangle(x, (Height - ButtonSize) / 2, ButtonSize, ButtonSize);

        private Button ButtonAt(Point pt)
        {
            if (CloseVisible && ButtonRect(Button.Close).Contains(pt)) return Button.Close;
            if (AutoHideVisible && ButtonRect(Button.AutoHide).Contains(pt)) return Button.AutoHide;
            return Button.None;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var p = Palette;
            var g = e.Graphics;
            var pal = Active ? p.ToolWindowCaptionActive : p.ToolWindowCaptionInactive;
            FlatDraw.Fill(g, pal.Background, ClientRectangle);
            if (!Active)
                FlatDraw.Fill(g, p.ToolWindowBorder, new Rectangle(0, Height - 1, Width, 1));

            int textRight = ButtonRect(Button.None).X - Pad;
            FlatDraw.Text(g, DockPane.CaptionText, Font, new Rectangle(Pad, 0, textRight - Pad, Height), pal.Text);

            foreach (var b in new[] { Button.Close, Button.AutoHide })
            {
                if (b == Button.Close ? !CloseVisible : !AutoHideVisible) continue;
                Rectangle r = ButtonRect(b);
                if (_hover == b)
                    FlatDraw.Fill(g, p.ToolWindowCaptionButtonActiveHovered.Background, r);
                var glyph = b == Button.Close ? FlatGlyph.Close
                    : (DockPane.IsAutoHide ? FlatGlyph.Unpin : FlatGlyph.Pin);
                FlatDraw.Glyph(g, glyph, r, _hover == b ? p.ToolWindowCaptionButtonActiveHovered.Glyph : pal.Button);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var b = ButtonAt(e.Location);
            if (b != _hover) { _hover = b; Invalidate(); }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            _hover = Button.None;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _pressed = e.Button == MouseButtons.Left ? ButtonAt(e.Location) : Button.None;
            if (_pressed != Button.None) return;   // a button press does not start a drag
            base.OnMouseDown(e);
            // A click on the title activates the pane's content (clicking the content does so too).
            if (e.Button == MouseButtons.Left && DockPane.ActiveContent != null && !Active)
            {
                DockPane.ActiveContent.DockHandler.Activate();
                FlatDraw.ActivateOnMono(DockPane.ActiveContent);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var pressed = _pressed;
            _pressed = Button.None;
            if (pressed == Button.None || ButtonAt(e.Location) != pressed) return;
            if (pressed == Button.Close)
                DockPane.CloseActiveContent();
            else
            {
                // Pin or unpin: swap between the docked and the auto-hidden state of the same side.
                if (DockPane.IsAutoHide) DockPane.DockPanel.ActiveAutoHideContent = null;
                DockPane.DockState = DockHelper.ToggleAutoHideState(DockPane.DockState);
            }
        }
    }
}
