/*
 * Main window of the application: it hosts a docking panel whose contents (a COM device list, a
 * console, six bridge docks and a MAVLink monitor) are built by MyMdiDocks. When the control is
 * created outside the designer, setup_docks builds those contents first and then either restores
 * their layout from an XML file next to the executable or applies default dock states. On closing,
 * it saves that layout and the window bounds. Each activation reads a version from the
 * executable's manifest and shows the changelog when the stored version differs. A one-second
 * timer writes a fixed-width performance line into the menu bar.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;
using System.Windows.Forms;
using FenmeTec;
using System.Reflection;

namespace FenmeTec.DockerForm
{
    public class MidDock : Form
    {

        /// <summary>
        /// Runs on every activation, including the one after a modal dialog closes, so
        /// check_version must stay cheap and idempotent once the stored version matches.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            check_version();
        }

        public List<BridgeDockBase> BridgeDocks = new List<BridgeDockBase>();

        /// <summary>
        /// Null until setup_docks runs from OnCreateControl; the menu handlers dereference it
        /// without a check.
        /// </summary>
        public MyMdiDocks Docks;
		/// <summary>
		/// Passed to LoadFromXml, which calls it once per persisted content to map the saved string
		/// back to an existing child.
		/// </summary>
		private DeserializeDockContent _deserializeDockContent;
        private cp_SystemMonitor _monitor = new cp_SystemMonitor();
        /// <summary>
        /// Reused on every tick; BuildPerformanceText clears it before appending.
        /// </summary>
        private readonly System.Text.StringBuilder __performance_sb = new System.Text.StringBuilder(64);
        /// <summary>
        /// Starts empty, so the first tick always writes to the text box; later ticks write only
        /// when the text changed.
        /// </summary>
        private string __performance_last = string.Empty;

        public MidDock()
        {
            InitializeComponent();
        }

		protected override void OnCreateControl()
		{
			// The base raises Load; Mono's message loop runs no UI timer before the main form has loaded.
			base.OnCreateControl();
			// In the designer no dock contents are created and the layout file is neither read nor
			// written.
			if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			{
				setup_docks();
			}


		}

		protected override void OnClosing(CancelEventArgs e)
		{
            _global.ExitAll();

            // Same path that setup_docks reads, so the layout saved here is restored on the next
            // start.
            var fileName = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "qualano.mdi.config");                
            __dockPanel.SaveAsXml(fileName);

            // A minimized window's bounds lie off screen, so the bounds it would be restored to are kept.
            var bounds = WindowState == FormWindowState.Minimized ? RestoreBounds : Bounds;
            // Left and top are stored, but load_properties reads back only width, height and the
            // topmost flag.
            Properties.Settings.Default.window_left = bounds.Left;
            Properties.Settings.Default.window_top = bounds.Top;
            Properties.Settings.Default.window_width = bounds.Width;
            Properties.Settings.Default.window_height = bounds.Height;
            Properties.Settings.Default.Save();

        }

		/// <summary>
		/// Matches on the full type name; the first child of that type is returned, and null when
		/// none matches.
		/// </summary>
		private IDockContent GetContentFromPersistString(string persistString)
		{
            foreach (var ch in Docks.Children )
            {
                if (ch.GetType().ToString()== persistString )
                    return ch;
            }
            return null;
		}

		/// <summary>
		/// Children must exist before LoadFromXml runs, because the deserializer can only hand back
		/// contents already in Docks.Children.
		/// </summary>
		private void setup_docks()
		{

            Docks = new MyMdiDocks(this,__dockPanel);
            Docks.Setup();

            IsMdiContainer = true;
            // Replaces the Font scaling mode set by InitializeComponent.
            AutoScaleMode = AutoScaleMode.Dpi;

            _deserializeDockContent = new DeserializeDockContent(GetContentFromPersistString);

			var fileName = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "qualano.mdi.config");                

            if (File.Exists(fileName))
            {
                try
                {
                    // When loading throws, the message box is shown and neither load_properties
                    // nor DefaultSetting runs, so the window keeps its designer size.
                    __dockPanel.LoadFromXml(fileName, _deserializeDockContent);
                    load_properties();
                }catch (Exception ex)
                {
                    MessageBox.Show("UI 오류로 프로그램 재 시작 후 초기화 합니다.\n" + ex.Message, "QualaNo Gate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                // No saved layout: every child is shown at its default state, and stored window
                // sizes are not applied.
                Docks.DefaultSetting();
            }
        }


		private void __resetRToolStripMenuItem_Click(object sender, EventArgs e)
		{
            // Closes and disposes every child, builds new ones and shows them at default states.
            Docks.Reset();
        }

		private void __testToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Docks.SetAfter();
		}

		private void __exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
            _global.ExitAll();
            // Closing the main window ends Application.Run; Application.Exit would close the docks
            // before OnClosing saves the layout, leaving an empty layout file.
            Close();
		}

        // 설정을 불러와 메인폼의 TopMost 및 크기 속성을 변경함
        void load_properties()
        {
            // The chained assignment sets both the checkmark and the window's TopMost from the
            // stored flag.
            TopMost = __topMostToolStripMenuItem.Checked = Properties.Settings.Default.window_main_topmost ;

            Width = Properties.Settings.Default.window_width;
            Height = Properties.Settings.Default.window_height;   
            
        }

		private void __topMostToolStripMenuItem_Click(object sender, EventArgs e)
		{
            // The stored setting and TopMost follow the flipped checkmark, and the change is saved
            // at once.
            __topMostToolStripMenuItem.Checked = !__topMostToolStripMenuItem.Checked;
            Properties.Settings.Default.window_main_topmost = __topMostToolStripMenuItem.Checked;
            TopMost = __topMostToolStripMenuItem.Checked;
            Properties.Settings.Default.Save();
        }

		private void __mavlinkBridge_ToolStripMenuItem_Click(object sender, EventArgs e)
		{
            // Only the setting is written and saved here; nothing in this file reads it back.
            Properties.Settings.Default.bridgeIsMavlink = true;
            Properties.Settings.Default.Save();
        }

		private void __rawBridge_ToolStripMenuItem_Click(object sender, EventArgs e)
		{
            Properties.Settings.Default.bridgeIsMavlink = false;
            Properties.Settings.Default.Save();
        }

		private void __mavTestToolStripMenuItem_Click(object sender, EventArgs e)
		{
            // Starts a test mission only on the first running bridge; when none is running,
            // nothing happens.
            for (int i = 0; i < _global.mavBridge.Length; i++)
            {
                if (_global.mavBridge[i].IsRunning)
                {
                    _global.mavBridge[i].TestMission();
                    break;
                }
            }

        }
        /// <summary>
        /// One SITL window at a time. It clears _global.GSForm when it closes, so the next Start
        /// opens a new one.
        /// </summary>
        private void __startWSLSITLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_global.GSForm == null) _global.GSForm = new Forms.SITLForm();
            _global.GSForm.Show();
            // Restores the window if it was minimized when Start was chosen again.
            _global.GSForm.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Fixed-width fields keep the Consolas text steady. For example, cpu 12.345, 524288000
        /// bytes, 42 threads and queues 7 and 123 give "CPU  12.3%  RAM    500MB  TH  42  COM 0007
        /// TCP 0123". Integer division truncates megabytes, so 1.5 MB shows as 1. D4 is a minimum
        /// width, so counts above 9999 widen the line. The decimal separator follows the current
        /// culture.
        /// </summary>
        static internal string BuildPerformanceText(System.Text.StringBuilder sb,
            float cpu, long usedBytes, int threads, int comQueue, int tcpQueue)
        {
            sb.Clear();
            sb.Append("CPU ").AppendFormat("{0,5:0.0}", cpu).Append("%  ");
            sb.Append("RAM ").AppendFormat("{0,6}", usedBytes / 1024 / 1024).Append("MB  ");
            sb.Append("TH ").AppendFormat("{0,3}", threads).Append("  ");
            sb.Append("COM ").AppendFormat("{0:D4}", comQueue).Append("  ");
            sb.Append("TCP ").AppendFormat("{0:D4}", tcpQueue);
            return sb.ToString();
        }

        private void __cpu_timer_Tick(object sender, EventArgs e)
        {
            // Sampled first so that the getters below report this tick's values.
            _monitor.Sample();
            string text = BuildPerformanceText(__performance_sb,
                _monitor.GetCPUUsage(), _monitor.GetUsedMemory(), _monitor.GetThreadCount(),
                FenmeTec._global.com.WriteQueueCount, FenmeTec._global.tcp.WriteQueueCount);
            // Skips the assignment when nothing changed, so the text box is not redrawn every
            // second.
            if (text == __performance_last) return;
            __performance_last = text;
            __performance_TextBox.Text = text;
        }

        private void __qualanoToolToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using FormImage f = new FormImage();
		    f.ShowDialog();
        }

        private void __aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowChangelog();
        }

        private void check_version()
        {
            var version = _ResolveRuntimeVersion();
            // Any version string that differs from the stored one, newer or older, shows the
            // changelog once. The new string is saved first, so the activation that follows the
            // dialog's closing and later ones skip it.
            if (version.ToString() != Properties.Settings.Default.last_version)
            {
                Properties.Settings.Default.last_version = version.ToString();
                Properties.Settings.Default.Save();
                ShowChangelog();
            }
            // The title is refreshed on every activation, whether or not the version changed.
            Text = $"QualaNo Gate {version}";
        }

        /// <summary>
        /// 실행 파일의 매니페스트(<c>Application.ExecutablePath + ".manifest"</c>)에서
        /// <c>assemblyIdentity version="..."</c> 속성을 regex 로 파싱해 버전을 읽는다.
        /// </summary>
        private Version _ResolveRuntimeVersion()
        {
            try
            {
                // Reads the manifest at the executable path with ".manifest" appended.
                string manifestPath = Application.ExecutablePath + ".manifest";
                if (File.Exists(manifestPath))
                {
                    string text = File.ReadAllText(manifestPath);
                    var m = System.Text.RegularExpressions.Regex.Match(text,
                        @"assemblyIdentity.*?version=""(\d+\.\d+\.\d+\.\d+)""");
                    if (m.Success && Version.TryParse(m.Groups[1].Value, out var v))
                        return v;
                }
            }
            catch { }
            // fallback — 매니페스트 파싱 실패 시에만 런타임 GetName().Version 사용 (이 DLL 버전 반환)
            return Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void ShowChangelog()
        {
            using (var frm = new Forms.ChangelogForm())
            {
                // Modal and owned by this form; the dialog is disposed once it closes.
                frm.ShowDialog(this);
            }
        }

        /// <summary>
        /// Holds the timer, so disposing the form disposes it too.
        /// </summary>
        private IContainer components = null;
        private VS2015DarkTheme vS2015DarkTheme2;
        private VS2015BlueTheme vS2015BlueTheme1;
        private VS2015DarkTheme vS2015DarkTheme1;
        private VS2015LightTheme vS2015LightTheme1;
        private VS2015LightTheme vS2015LightTheme2;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem __fileToolStripMenuItem;
        private ToolStripMenuItem __exitToolStripMenuItem;
        private ToolStripMenuItem __toolsToolStripMenuItem;
        private ToolStripMenuItem __topMostToolStripMenuItem;
        private ToolStripMenuItem __sITLToolStripMenuItem;
        private ToolStripTextBox __toolStripTextBox;
        private ToolStripMenuItem __startWSLSITLToolStripMenuItem;
        private ToolStripMenuItem __configToolStripMenuItem;
        private DockPanel __dockPanel;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem __windowsWToolStripMenuItem;
        private ToolStripMenuItem __resetRToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem __mavTestToolStripMenuItem;
        private ToolStripMenuItem helpHToolStripMenuItem;
        private ToolStripMenuItem __qualanoToolToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem __aboutToolStripMenuItem;
        private System.Windows.Forms.Timer __cpu_timer;
        private ToolStripTextBox __performance_TextBox;
        private ToolStripMenuItem toolStripMenuItem5;

        protected override void Dispose(bool disposing)
        {
            // Disposing components disposes the timer, so no tick runs on a disposed form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menu bar (File, Tools, SITL, Windows and Help, a divider item and the
        /// performance box) and the fill-docked panel with the dark theme. The timer is enabled at
        /// 1000 ms here, so ticks begin once the message loop runs. Config is wired to a static
        /// handler on MainForm.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            vS2015DarkTheme2 = new VS2015DarkTheme();
            vS2015BlueTheme1 = new VS2015BlueTheme();
            vS2015DarkTheme1 = new VS2015DarkTheme();
            vS2015LightTheme1 = new VS2015LightTheme();
            vS2015LightTheme2 = new VS2015LightTheme();
            menuStrip1 = new MenuStrip();
            __fileToolStripMenuItem = new ToolStripMenuItem();
            __exitToolStripMenuItem = new ToolStripMenuItem();
            __toolsToolStripMenuItem = new ToolStripMenuItem();
            __topMostToolStripMenuItem = new ToolStripMenuItem();
            __sITLToolStripMenuItem = new ToolStripMenuItem();
            __toolStripTextBox = new ToolStripTextBox();
            __startWSLSITLToolStripMenuItem = new ToolStripMenuItem();
            __configToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem3 = new ToolStripSeparator();
            __mavTestToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripMenuItem();
            __windowsWToolStripMenuItem = new ToolStripMenuItem();
            __resetRToolStripMenuItem = new ToolStripMenuItem();
            helpHToolStripMenuItem = new ToolStripMenuItem();
            __qualanoToolToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem4 = new ToolStripSeparator();
            __aboutToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem5 = new ToolStripMenuItem();
            __performance_TextBox = new ToolStripTextBox();
            __dockPanel = new DockPanel();
            __cpu_timer = new System.Windows.Forms.Timer(components);
            menuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new ToolStripItem[] {
                __fileToolStripMenuItem,
                __toolsToolStripMenuItem,
                __sITLToolStripMenuItem,
                toolStripMenuItem2,
                __windowsWToolStripMenuItem,
                helpHToolStripMenuItem,
                toolStripMenuItem5,
                __performance_TextBox});
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(941, 24);
            menuStrip1.TabIndex = 5;
            menuStrip1.Text = "menuStrip1";
            // 
            // __fileToolStripMenuItem
            // 
            __fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                __exitToolStripMenuItem});
            __fileToolStripMenuItem.Name = "__fileToolStripMenuItem";
            __fileToolStripMenuItem.Size = new Size(51, 20);
            __fileToolStripMenuItem.Text = "File(&F)";
            // 
            // __exitToolStripMenuItem
            // 
            __exitToolStripMenuItem.Name = "__exitToolStripMenuItem";
            __exitToolStripMenuItem.Size = new Size(108, 22);
            __exitToolStripMenuItem.Text = "Exit(&X)";
            __exitToolStripMenuItem.Click += new EventHandler(__exitToolStripMenuItem_Click);
            // 
            // __toolsToolStripMenuItem
            // 
            __toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                __topMostToolStripMenuItem});
            __toolsToolStripMenuItem.Name = "__toolsToolStripMenuItem";
            __toolsToolStripMenuItem.Size = new Size(61, 20);
            __toolsToolStripMenuItem.Text = "Tools(&T)";
            // 
            // __topMostToolStripMenuItem
            // 
            __topMostToolStripMenuItem.Name = "__topMostToolStripMenuItem";
            __topMostToolStripMenuItem.Size = new Size(121, 22);
            __topMostToolStripMenuItem.Text = "TopMost";
            __topMostToolStripMenuItem.Click += new EventHandler(__topMostToolStripMenuItem_Click);
            // 
            // __sITLToolStripMenuItem
            // 
            __sITLToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                __toolStripTextBox,
                __startWSLSITLToolStripMenuItem,
                __configToolStripMenuItem,
                toolStripMenuItem3,
                __mavTestToolStripMenuItem});
            __sITLToolStripMenuItem.Name = "__sITLToolStripMenuItem";
            __sITLToolStripMenuItem.Size = new Size(56, 20);
            __sITLToolStripMenuItem.Text = "SITL(&S)";
            // 
            // __toolStripTextBox
            // 
            __toolStripTextBox.Name = "__toolStripTextBox";
            __toolStripTextBox.Size = new Size(100, 23);
            // 
            // __startWSLSITLToolStripMenuItem
            // 
            __startWSLSITLToolStripMenuItem.Name = "__startWSLSITLToolStripMenuItem";
            __startWSLSITLToolStripMenuItem.Size = new Size(160, 22);
            __startWSLSITLToolStripMenuItem.Text = "Start";
            __startWSLSITLToolStripMenuItem.Click += new EventHandler(__startWSLSITLToolStripMenuItem_Click);
            // 
            // __configToolStripMenuItem
            // 
            __configToolStripMenuItem.Name = "__configToolStripMenuItem";
            __configToolStripMenuItem.Size = new Size(160, 22);
            __configToolStripMenuItem.Text = "Config";
            __configToolStripMenuItem.Click += new EventHandler(MainForm.configToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            toolStripMenuItem3.Name = "toolStripMenuItem3";
            toolStripMenuItem3.Size = new Size(157, 6);
            // 
            // __mavTestToolStripMenuItem
            // 
            __mavTestToolStripMenuItem.Name = "__mavTestToolStripMenuItem";
            __mavTestToolStripMenuItem.Size = new Size(160, 22);
            __mavTestToolStripMenuItem.Text = "MavTest";
            __mavTestToolStripMenuItem.Click += new EventHandler(__mavTestToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new Size(12, 20);
            // 
            // __windowsWToolStripMenuItem
            // 
            __windowsWToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                __resetRToolStripMenuItem});
            __windowsWToolStripMenuItem.Name = "__windowsWToolStripMenuItem";
            __windowsWToolStripMenuItem.Size = new Size(87, 20);
            __windowsWToolStripMenuItem.Text = "Windows(&W)";
            // 
            // __resetRToolStripMenuItem
            // 
            __resetRToolStripMenuItem.Name = "__resetRToolStripMenuItem";
            __resetRToolStripMenuItem.Size = new Size(117, 22);
            __resetRToolStripMenuItem.Text = "Reset(&R)";
            __resetRToolStripMenuItem.Click += new EventHandler(__resetRToolStripMenuItem_Click);
            // 
            // helpHToolStripMenuItem
            // 
            helpHToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                __qualanoToolToolStripMenuItem,
                toolStripMenuItem4,
                __aboutToolStripMenuItem});
            helpHToolStripMenuItem.Name = "helpHToolStripMenuItem";
            helpHToolStripMenuItem.Size = new Size(61, 20);
            helpHToolStripMenuItem.Text = "Help(&H)";
            // 
            // __qualanoToolToolStripMenuItem
            // 
            __qualanoToolToolStripMenuItem.Name = "__qualanoToolToolStripMenuItem";
            __qualanoToolToolStripMenuItem.Size = new Size(128, 22);
            __qualanoToolToolStripMenuItem.Text = "RalveliaTool";
            __qualanoToolToolStripMenuItem.Click += new EventHandler(__qualanoToolToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            toolStripMenuItem4.Name = "toolStripMenuItem4";
            toolStripMenuItem4.Size = new Size(125, 6);
            // 
            // __aboutToolStripMenuItem
            // 
            __aboutToolStripMenuItem.Name = "__aboutToolStripMenuItem";
            __aboutToolStripMenuItem.Size = new Size(128, 22);
            __aboutToolStripMenuItem.Text = "업데이트 내역";
            __aboutToolStripMenuItem.Click += new EventHandler(__aboutToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            toolStripMenuItem5.Name = "toolStripMenuItem5";
            toolStripMenuItem5.Size = new Size(22, 20);
            toolStripMenuItem5.Text = "|";
            // 
            // __performance_TextBox
            // 
            __performance_TextBox.BorderStyle = BorderStyle.None;
            __performance_TextBox.Font = new Font("Consolas", 8.25F, FontStyle.Regular, GraphicsUnit.Point);
            __performance_TextBox.Name = "__performance_TextBox";
            __performance_TextBox.ReadOnly = true;
            __performance_TextBox.Size = new Size(340, 20);
            // Mono sizes a ToolStripTextBox to the text it has at layout time, so the hosted box keeps the width.
            __performance_TextBox.TextBox.MinimumSize = new Size(340, 0);
            // 
            // __dockPanel
            // 
            __dockPanel.Dock = DockStyle.Fill;
            __dockPanel.DockBackColor = Color.FromArgb(45, 45, 48);
            __dockPanel.Location = new Point(0, 24);
            __dockPanel.Name = "__dockPanel";
            __dockPanel.Padding = new Padding(6);
            __dockPanel.ShowAutoHideContentOnHover = false;
            __dockPanel.ShowDocumentIcon = true;
            __dockPanel.Size = new Size(941, 540);
            __dockPanel.TabIndex = 6;
            __dockPanel.Theme = vS2015DarkTheme2;
            // 
            // __cpu_timer
            // 
            __cpu_timer.Enabled = true;
            __cpu_timer.Interval = 1000;
            __cpu_timer.Tick += new EventHandler(__cpu_timer_Tick);
            // 
            // MidDock
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(941, 564);
            Controls.Add(__dockPanel);
            Controls.Add(menuStrip1);
            IsMdiContainer = true;
            MainMenuStrip = menuStrip1;
            Name = "MidDock";
            Text = "MidDock";
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }



    /// <summary>
    /// Creates, tracks, shows and tears down the dock contents for the main window. Creation order
    /// fixes the order of Children, which is also the order DefaultSetting shows them in.
    /// </summary>
    public class MyMdiDocks
    {
        /// <summary>
        /// Six slots. CreateMdis indexes SITLSerial.Ports and _global.mavBridge with the same
        /// indices, so both need at least six entries.
        /// </summary>
        public BridgeDockBase[] Bridges = new BridgeDockBase[6];
        public ComDeviceDock ComDevice = new ComDeviceDock();
        public ConsoleDock ConsoleView = new ConsoleDock();
        public DockContent MavlinkMonitor = new DockContent();
        private DockPanel __dockPanel = null;

        /// <summary>
        /// Every content made by CreateMdis; removeMDIS closes them all and empties it.
        /// </summary>
        public List<DockContent> Children = new List<DockContent>();

        /// <summary>
        /// MDI parent given to contents shown by ShowHidden.
        /// </summary>
        private Form _me;
        public MyMdiDocks(Form me,DockPanel panel)
        {
            __dockPanel = panel;
            _me = me;

        }
        public void Reset()
        {
            removeMDIS();
            CreateMdis(true);
            DefaultSetting(true);
        }
        /// <summary>
        /// Only creates the contents; showing is left to LoadFromXml or DefaultSetting.
        /// </summary>
        public void Setup()
        {
            CreateMdis();
        }
        /// <summary>
        /// Unsubscribing first keeps Mdi_FormClosing from running during the close; removing a
        /// handler that was never added does nothing.
        /// </summary>
        private void removeDC(DockContent dc)
        {
            dc.FormClosing -= Mdi_FormClosing;
            dc.Close();
            dc.Dispose();
        }

        private void removeMDIS()
        {



            foreach (var item in Children)
            {
                removeDC(item);
            }

            // Cleared after the loop, because changing a list while enumerating it throws.
            Children.Clear();
        }

        public void SetAfter()
        {
            // Bridges[0] is null until CreateMdis has run.
            Bridges[0].Activate();
        }


        /// <summary>
        /// Appends to Children without clearing it, so callers clear it first, as Reset does
        /// through removeMDIS.
        /// </summary>
        public void CreateMdis(bool forced = false)
        {
            // 1. COM 디바이스 목록
            ComDevice = new ComDeviceDock();
            ComDevice.Name = "COMDevices";
            ComDevice.Text = "COMDevices";
            Children.Add(ComDevice);

            ComDevice.AutoHidePortion = 2.5;
            ComDevice.IsHidden = false;

            // 2. Console
            ConsoleView = new ConsoleDock();
            ConsoleView.Name = "Console";
            ConsoleView.Text = "Console";
            Children.Add(ConsoleView);

            
            // 3. Bridge 포트
            Bridges[0] = new BridgeDock1();
            Bridges[1] = new BridgeDock2();
            Bridges[2] = new BridgeDock3();
            Bridges[3] = new BridgeDock4();
            Bridges[4] = new BridgeDock5();
            Bridges[5] = new BridgeDock6();

            var activePorts = FenmeTec.Network.SITLSerial.Ports;
            for (int i = 0; i < Bridges.Length; i++)
            {
                // The port's serial number names the dock: a port with Serial 3 gives "Serial3",
                // which getDefaultState maps to Document. Numbers outside 0–7 fall through to
                // Float.
                var p = activePorts[i];
                Bridges[i].Name = $"Serial{p.Serial}";
                Bridges[i].Text = $"Serial{p.Serial}";
                Bridges[i].ID = i;
                Children.Add(Bridges[i]);
                // Links bridge entry i and dock i both ways, disables the dock and gives both the
                // same ID.
                _global.mavBridge[i].ConsoleView = Bridges[i].ConsoleView;
                _global.mavBridge[i].BridgeDock = Bridges[i];
                _global.mavBridge[i].BridgeDock.Enabled = false;
                _global.mavBridge[i].ID = i;
            }


            // 4. MAVLink Monitor
            MavlinkMonitor = new MavMonitorDock();
            MavlinkMonitor.Name = "Mavlink Monitor";
            MavlinkMonitor.Text = "Mavlink Monitor";
            Children.Add(MavlinkMonitor);

            // Runs after every bridge slot is filled, because UpdateMdiDock calls into each of
            // them.
            UpdateMdiDock();
        }

        public void DefaultSetting(bool reset= false)
        {
            foreach (DockContent child in Children)
            {
                // The state is looked up from the lowercased Text, so renaming a dock changes
                // where it opens.
                var state = getDefaultState(child.Text.ToLower());
                child.Show(__dockPanel, state);

            }

        }

        /// <summary>
        /// Every listed case sets a state, so Unknown is never returned; unlisted names open
        /// floating.
        /// </summary>
        private DockState getDefaultState(string docktext)
        {
            DockState state = DockState.Unknown;



            switch (docktext.ToLower())
            {
                case "serial0":
                case "serial1":
                case "serial2":
                case "serial3":
                case "serial4":
                case "serial5":
                case "serial6":
                case "serial7":
                    state = DockState.Document;
                    break;

                case "comdevices":
                    state = DockState.DockLeft;
                    break;
                case "console":
                    state = DockState.Document;
                    break;
                case "mavlink monitor":
                    state = DockState.DockRightAutoHide;
                    break;

                default:
                    return DockState.Float ;
            }

            return state;
        }

        /// <summary>
        /// A bridge without a window handle is replaced by a new instance of the same type, built
        /// with its parameterless constructor. That instance's Text comes from its constructor
        /// rather than the SerialN name CreateMdis assigns, so its state is looked up from that
        /// text. Bridges whose handle exists and are hidden are shown again at their default state.
        /// </summary>
        public void ShowHidden()
        {
            var added = new List<DockContent>();

            foreach (DockContent ch in Bridges)
            {
                if (!ch.IsHandleCreated)
                {
                    var newcon = (DockContent)Activator.CreateInstance(ch.GetType());
                    newcon.MdiParent = _me;
                    // Shown first so the content belongs to the panel; setting DockState
                    // afterwards moves it.
                    newcon.Show(__dockPanel);
                    newcon.DockState = getDefaultState(newcon.Text.ToLower());
                    newcon.FormClosing += Mdi_FormClosing;
                    added.Add(newcon);
                }

                else
                {
                    // 닫혀 있는 창 열기
                    if (ch.DockState == DockState.Hidden)
                    {
                        ch.MdiParent = _me;
                        ch.Show(__dockPanel);

                        ch.DockState = getDefaultState(ch.Text.ToLower());
                    }

                }
            }
        }

        public void UpdateMdiDock()
        {
            // Bridges must already be filled by CreateMdis, since every slot is called.
            for (int i = 0; i < Bridges.Length; i++)
            {
                Bridges[i].UpdateMdiDock();
            }
        }

        private void Mdi_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
    }
}
