// Stands in for DockPanelSuite's VS2015 themes (package DockPanelSuite.ThemeVS2015, not served here):
// the three theme classes the program names, each a ThemeBase whose extender factories draw a plain
// flat docking UI (tabs, captions, auto-hide strip, splitters) that also works under Mono.
using System.Drawing;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>VS2015 dark colours.</summary>
    public class VS2015DarkTheme : FlatVS2015ThemeBase
    {
        public VS2015DarkTheme() : base(FlatColors.Dark()) { }
    }

    /// <summary>VS2015 blue colours.</summary>
    public class VS2015BlueTheme : FlatVS2015ThemeBase
    {
        public VS2015BlueTheme() : base(FlatColors.Blue()) { }
    }

    /// <summary>VS2015 light colours.</summary>
    public class VS2015LightTheme : FlatVS2015ThemeBase
    {
        public VS2015LightTheme() : base(FlatColors.Light()) { }
    }

    /// <summary>
    /// Shared by the three themes: sets every extender factory, the palette, skin, measures,
    /// image and painting services and the tool strip renderer, so no member ThemeBase or the
    /// dock panel reads is null.
    /// </summary>
    public abstract class FlatVS2015ThemeBase : ThemeBase
    {
        /// <summary>
        /// The palette is filled from FlatColors' fixed RGB values through its Initialize method.
        /// DockPanelSuite's VS2015 themes instead build theirs from Visual Studio theme data
        /// embedded in their package, so these colours only approach theirs.
        /// </summary>
        internal FlatVS2015ThemeBase(FlatColors colors)
        {
            Colors = colors;
            ColorPalette = new DockPanelColorPalette(colors);
            Skin = new DockPanelSkin();
            PaintingService = new FlatPaintingService();
            ImageService = new FlatImageService(ColorPalette);
            ToolStripRenderer = new VisualStudioToolStripRenderer(ColorPalette);
            // ApplyTo copies this onto the dock panel, replacing what the designer set there: the
            // program wants auto-hide windows to slide in on click, not on hover.
            ShowAutoHideContentOnHover = false;

            Measures.SplitterSize = 4;
            Measures.AutoHideSplitterSize = 4;
            Measures.DockPadding = 0;

            Extender.DockPaneStripFactory = new Factory();
            Extender.DockPaneCaptionFactory = new Factory();
            Extender.AutoHideStripFactory = new Factory();
            Extender.AutoHideWindowFactory = new Factory();
            Extender.DockWindowFactory = new Factory();
            Extender.WindowSplitterControlFactory = new Factory();
            Extender.DockPaneSplitterControlFactory = new Factory();
            Extender.DockIndicatorFactory = new Factory();
            Extender.DockOutlineFactory = new Factory();
            Extender.PaneIndicatorFactory = new Factory();
            Extender.PanelIndicatorFactory = new Factory();
        }

        internal FlatColors Colors { get; }

        /// <summary>The theme of a dock panel as this library's type (every factory here is ours).</summary>
        internal static DockPanelColorPalette PaletteOf(DockPanel panel)
            => panel?.Theme?.ColorPalette ?? FallbackPalette;

        private static DockPanelColorPalette _fallback;
        private static DockPanelColorPalette FallbackPalette
            => _fallback ?? (_fallback = new DockPanelColorPalette(FlatColors.Dark()));

        private sealed class Factory :
            DockPanelExtender.IDockPaneStripFactory,
            DockPanelExtender.IDockPaneCaptionFactory,
            DockPanelExtender.IAutoHideStripFactory,
            DockPanelExtender.IAutoHideWindowFactory,
            DockPanelExtender.IDockWindowFactory,
            DockPanelExtender.IWindowSplitterControlFactory,
            DockPanelExtender.IDockPaneSplitterControlFactory,
            DockPanelExtender.IDockIndicatorFactory,
            DockPanelExtender.IDockOutlineFactory,
            DockPanelExtender.IPaneIndicatorFactory,
            DockPanelExtender.IPanelIndicatorFactory
        {
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane) => new FlatDockPaneStrip(pane);
            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) => new FlatDockPaneCaption(pane);
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) => new FlatAutoHideStrip(panel);
            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) => new FlatAutoHideWindow(panel);
            public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState) => new FlatDockWindow(dockPanel, dockState);
            public SplitterBase CreateSplitterControl(ISplitterHost host) => new FlatWindowSplitter(host);
            public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane) => new FlatPaneSplitter(pane);
            public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler handler)
                => new DockPanel.DockDragHandler.DockIndicator(handler);
            public DockOutlineBase CreateDockOutline() => new FlatDockOutline();
            public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme) => new FlatPaneIndicator(theme);
            public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme) => new FlatPanelIndicator(style, theme);
        }
    }

    /// <summary>A theme's few base colours; fills DockPanelSuite's palette from them.</summary>
    internal sealed class FlatColors : IPaletteFactory
    {
        public Color Back, Text, Border, Window;
        public Color TabActive, TabActiveText, TabInactive, TabInactiveText, TabHover, TabHoverText, TabText;
        public Color CaptionActive, CaptionActiveText, CaptionInactive, CaptionInactiveText;
        public Color ToolTab, ToolTabText, ToolTabOtherText;
        public Color Menu, MenuText, MenuHover;

        static Color C(int r, int g, int b) => Color.FromArgb(r, g, b);

        public static FlatColors Dark() => new FlatColors
        {
            Back = C(45, 45, 48), Text = C(241, 241, 241), Border = C(63, 63, 70), Window = C(37, 37, 38),
            TabActive = C(0, 122, 204), TabActiveText = Color.White,
            TabInactive = C(63, 63, 70), TabInactiveText = C(241, 241, 241),
            TabHover = C(28, 151, 234), TabHoverText = Color.White, TabText = C(208, 208, 208),
            CaptionActive = C(0, 122, 204), CaptionActiveText = Color.White,
            CaptionInactive = C(45, 45, 48), CaptionInactiveText = C(208, 208, 208),
            ToolTab = C(37, 37, 38), ToolTabText = C(0, 151, 251), ToolTabOtherText = C(208, 208, 208),
            Menu = C(27, 27, 28), MenuText = C(241, 241, 241), MenuHover = C(62, 62, 64),
        };

        public static FlatColors Blue() => new FlatColors
        {
            Back = C(41, 57, 85), Text = Color.White, Border = C(142, 155, 188), Window = C(255, 255, 255),
            TabActive = C(255, 242, 157), TabActiveText = Color.Black,
            TabInactive = C(77, 96, 130), TabInactiveText = Color.White,
            TabHover = C(91, 113, 153), TabHoverText = Color.White, TabText = Color.White,
            CaptionActive = C(255, 242, 157), CaptionActiveText = Color.Black,
            CaptionInactive = C(77, 96, 130), CaptionInactiveText = Color.White,
            ToolTab = Color.White, ToolTabText = C(14, 112, 192), ToolTabOtherText = Color.White,
            Menu = C(214, 219, 233), MenuText = Color.Black, MenuHover = C(253, 244, 191),
        };

        public static FlatColors Light() => new FlatColors
        {
            Back = C(238, 238, 242), Text = C(30, 30, 30), Border = C(204, 206, 219), Window = C(245, 245, 245),
            TabActive = C(0, 122, 204), TabActiveText = Color.White,
            TabInactive = C(204, 206, 219), TabInactiveText = C(68, 68, 68),
            TabHover = C(28, 151, 234), TabHoverText = Color.White, TabText = C(30, 30, 30),
            CaptionActive = C(0, 122, 204), CaptionActiveText = Color.White,
            CaptionInactive = C(238, 238, 242), CaptionInactiveText = C(68, 68, 68),
            ToolTab = C(245, 245, 245), ToolTabText = C(14, 112, 192), ToolTabOtherText = C(68, 68, 68),
            Menu = C(246, 246, 246), MenuText = C(30, 30, 30), MenuHover = C(201, 222, 245),
        };

        public void Initialize(DockPanelColorPalette p)
        {
            p.MainWindowActive.Background = Back;
            p.ToolWindowBorder = Border;
            p.ToolWindowSeparator = Border;

            p.TabSelectedActive.Background = TabActive; p.TabSelectedActive.Text = TabActiveText; p.TabSelectedActive.Button = TabActiveText;
            p.TabSelectedInactive.Background = TabInactive; p.TabSelectedInactive.Text = TabInactiveText; p.TabSelectedInactive.Button = TabInactiveText;
            p.TabUnselected.Background = Back; p.TabUnselected.Text = TabText;
            p.TabUnselectedHovered.Background = TabHover; p.TabUnselectedHovered.Text = TabHoverText; p.TabUnselectedHovered.Button = TabHoverText;
            foreach (var b in new[] { p.TabButtonSelectedActiveHovered, p.TabButtonSelectedActivePressed, p.TabButtonSelectedInactiveHovered,
                                      p.TabButtonSelectedInactivePressed, p.TabButtonUnselectedTabHoveredButtonHovered, p.TabButtonUnselectedTabHoveredButtonPressed,
                                      p.ToolWindowCaptionButtonActiveHovered, p.ToolWindowCaptionButtonPressed, p.ToolWindowCaptionButtonInactiveHovered,
                                      p.OverflowButtonHovered, p.OverflowButtonPressed })
            {
                b.Background = TabHover; b.Border = TabHover; b.Glyph = TabHoverText;
            }
            p.OverflowButtonDefault.Glyph = Text;

            p.ToolWindowCaptionActive.Background = CaptionActive; p.ToolWindowCaptionActive.Text = CaptionActiveText;
            p.ToolWindowCaptionActive.Button = CaptionActiveText; p.ToolWindowCaptionActive.Grip = CaptionActiveText;
            p.ToolWindowCaptionInactive.Background = CaptionInactive; p.ToolWindowCaptionInactive.Text = CaptionInactiveText;
            p.ToolWindowCaptionInactive.Button = CaptionInactiveText; p.ToolWindowCaptionInactive.Grip = Border;

            p.ToolWindowTabSelectedActive.Background = ToolTab; p.ToolWindowTabSelectedActive.Text = ToolTabText;
            p.ToolWindowTabSelectedInactive.Background = TabInactive; p.ToolWindowTabSelectedInactive.Text = TabInactiveText;
            p.ToolWindowTabUnselected.Background = Back; p.ToolWindowTabUnselected.Text = ToolTabOtherText;
            p.ToolWindowTabUnselectedHovered.Background = TabHover; p.ToolWindowTabUnselectedHovered.Text = TabHoverText;

            p.AutoHideStripDefault.Background = Back; p.AutoHideStripDefault.Border = Border; p.AutoHideStripDefault.Text = TabText;
            p.AutoHideStripHovered.Background = Back; p.AutoHideStripHovered.Border = TabActive; p.AutoHideStripHovered.Text = TabActive;

            p.DockTarget.Background = Back; p.DockTarget.Border = Border;
            p.DockTarget.ButtonBackground = Window; p.DockTarget.ButtonBorder = Border;
            p.DockTarget.GlyphBackground = Back; p.DockTarget.GlyphArrow = TabActive; p.DockTarget.GlyphBorder = TabActive;

            var s = p.MainWindowStatusBarDefault;
            s.Background = TabActive; s.Text = TabActiveText; s.Highlight = TabHover; s.HighlightText = TabHoverText;
            s.ResizeGrip = TabHover; s.ResizeGripAccent = TabActive;

            p.CommandBarMenuDefault.Background = Back; p.CommandBarMenuDefault.Text = Text;
            var pop = p.CommandBarMenuPopupDefault;
            pop.BackgroundTop = Menu; pop.BackgroundBottom = Menu; pop.Border = Border; pop.IconBackground = Menu;
            pop.Separator = Border; pop.Arrow = MenuText; pop.Checkmark = MenuText; pop.CheckmarkBackground = MenuHover;
            p.CommandBarMenuPopupDisabled.Text = Border; p.CommandBarMenuPopupDisabled.Checkmark = Border;
            p.CommandBarMenuPopupDisabled.CheckmarkBackground = Menu;
            var hov = p.CommandBarMenuPopupHovered;
            hov.ItemBackground = MenuHover; hov.Text = MenuText; hov.Arrow = MenuText; hov.Checkmark = MenuText; hov.CheckmarkBackground = MenuHover;
            p.CommandBarMenuTopLevelHeaderHovered.Background = MenuHover; p.CommandBarMenuTopLevelHeaderHovered.Border = MenuHover;
            p.CommandBarMenuTopLevelHeaderHovered.Text = MenuText;

            var tb = p.CommandBarToolbarDefault;
            tb.Background = Back; tb.Border = Border; tb.Grip = Border; tb.OverflowButtonBackground = Back; tb.OverflowButtonGlyph = Text;
            tb.Separator = Border; tb.SeparatorAccent = Back; tb.Tray = Back;
            p.CommandBarToolbarButtonChecked.Background = MenuHover; p.CommandBarToolbarButtonChecked.Border = TabActive;
            p.CommandBarToolbarButtonChecked.Text = Text;
            p.CommandBarToolbarButtonCheckedHovered.Border = TabActive; p.CommandBarToolbarButtonCheckedHovered.Text = Text;
            p.CommandBarToolbarButtonDefault.Arrow = Text;
            p.CommandBarToolbarButtonHovered.Arrow = Text; p.CommandBarToolbarButtonHovered.Separator = Border;
            p.CommandBarToolbarButtonPressed.Arrow = TabActiveText; p.CommandBarToolbarButtonPressed.Background = TabActive;
            p.CommandBarToolbarButtonPressed.Text = TabActiveText;
            p.CommandBarToolbarOverflowHovered.Background = MenuHover; p.CommandBarToolbarOverflowHovered.Glyph = Text;
            p.CommandBarToolbarOverflowPressed.Background = TabActive; p.CommandBarToolbarOverflowPressed.Glyph = TabActiveText;
        }
    }
}
