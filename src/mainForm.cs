/*
 * Runs the main window. The constructor builds the controls, fills the device list, hooks the
 * list, timer and splitter events, and applies the saved window bounds, splitter distances,
 * topmost flag and bridge mode. Splitter moves, timer ticks, bridge-mode clicks and closing write
 * these settings back. The form also registers itself in _global. Menu handlers toggle topmost,
 * pick one of two bridge modes, show a SITLForm and open a config file, and resizing spreads the
 * three bridge views evenly.
 */
using FenmeTec.CP;
using FenmeTec.Forms;
using FenmeTec.GS.UIControl;
using FenmeTec.Serial;
using System.ComponentModel;
using System.Diagnostics;

namespace FenmeTec
{
   public partial class MainForm : Form
   {
      /// <summary>
      /// Each tick saves the window settings through _timer_Tick.
      /// </summary>
      private CP_Timer _timer = new CP_Timer();

      public MainForm()
      {
         InitializeComponent();

         setup();
      }

      /// <summary>
      /// Stays true until base.OnCreateControl returns, so splitter moves raised while the window
      /// is first created are not written over the saved distances.
      /// </summary>
      bool _split1_lock = true;
      protected override void OnCreateControl()
      {
         base.OnCreateControl();
         _split1_lock = false;

      }

      private void __split_SplitterMoved(object sender, SplitterEventArgs e)
      {
         if (_split1_lock == false)
         {
            Properties.Settings.Default.split1_width = __split1.SplitterDistance;
            Properties.Settings.Default.split2_width = __split2.SplitterDistance;
            Properties.Settings.Default.Save();
         }
      }

      private void _timer_Tick(object? sender, EventArgs e)
      {
         saveWinSettings();
      }
      public void setup()
      {
         setup_view();
         __list.OnShowGS += __list_OnShowGS;

         _global.MainForm = this;
         _timer.Tick += _timer_Tick;

         loadWinSettings();

         // These handlers are attached after loadWinSettings, so the distances it has just applied
         // are not saved straight back.
         __split1.SplitterMoved += __split_SplitterMoved;
         __split2.SplitterMoved += __split_SplitterMoved;
      }

      private void __list_OnShowGS(object? sender, EventArgs e)
      {
         this.WindowState = FormWindowState.Minimized;
      }

      public void setup_view()
      {
         __list.UpdateComDevices();
      }

      protected override void OnFormClosing(FormClosingEventArgs e)
      {
         // The same two calls repeat in OnClosed and OnClosing, so each can run several times
         // during one close.
         base.OnFormClosing(e);
         _global.ExitAll();
         saveWinSettings();
      }

      protected override void OnClosed(EventArgs e)
      {
         base.OnClosed(e);
         _global.ExitAll();
         saveWinSettings();
      }

      protected override void OnClosing(CancelEventArgs e)
      {
         base.OnClosing(e);
         _global.ExitAll();
         saveWinSettings();
      }

      void loadWinSettings()
      {
         var settings = Properties.Settings.Default;

         this.Top = settings.window_top;
         this.Left = settings.window_left;
         this.Width = settings.window_width;
         this.Height = settings.window_height;

         __split1.SplitterDistance = settings.split1_width;
         __split2.SplitterDistance = settings.split2_width;


         // Setting Checked raises CheckedChanged, which InitializeComponent has already wired, so
         // this also applies TopMost.
         __topMostToolStripMenuItem.Checked = settings.window_main_topmost;

         __mavlToolStripMenuItem.Checked = settings.bridgeIsMavlink;
         // Only bridgeIsMavlink is stored, and Direct is always its opposite, so exactly one mode
         // stays checked.
         __directToolStripMenuItem.Checked = !settings.bridgeIsMavlink;
      }

      void saveWinSettings()
      {
         var set = Properties.Settings.Default;
         // A minimized window's bounds lie off screen, so the bounds it would be restored to are kept.
         var bounds = this.WindowState == FormWindowState.Minimized ? this.RestoreBounds : this.Bounds;

         set.window_top = bounds.Top;
         set.window_left = bounds.Left;
         set.window_width = bounds.Width;
         set.window_height = bounds.Height;

         set.split1_width = __split1.SplitterDistance;
         set.split2_width = __split2.SplitterDistance;

         set.window_main_topmost = __topMostToolStripMenuItem.Checked;

         set.bridgeIsMavlink = __mavlToolStripMenuItem.Checked;
         set.Save();
      }
      protected override void OnLoad(EventArgs e)
      {
         base.OnLoad(e);

         // Settings are applied a second time here, after the pass made in setup from the
         // constructor.
         loadWinSettings();
      }

      /// <summary>
      /// Undoes the disable done by the Start click, so the window can be shown again.
      /// </summary>
      public void EnableGSForm()
      {
         __startWSLSITLToolStripMenuItem.Enabled = true;
      }

      private void __toolStripTextBox_TextChanged(object sender, EventArgs e)
      {
         this._timer.Interval = 1000;
         _timer.Start();
      }

      private void MainForm_Load(object sender, EventArgs e)
      {

      }

      private void __wSLconfigToolStripMenuItem_Click(object sender, EventArgs e)
      {

      }


      private void __topMostToolStripMenuItem_Click(object sender, EventArgs e)
      {
         // The designer does not set CheckOnClick, so the click flips Checked by hand and
         // CheckedChanged applies it.
         __topMostToolStripMenuItem.Checked = !__topMostToolStripMenuItem.Checked;
      }

      private void __topMostToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
      {
         this.TopMost = __topMostToolStripMenuItem.Checked;
      }

      private void __startWSLSITLToolStripMenuItem_Click(object sender, EventArgs e)
      {
          // Stays disabled until EnableGSForm runs, so repeated clicks cannot queue more shows.
          __startWSLSITLToolStripMenuItem.Enabled = false;

          // The form is created once and kept in _global.GSForm for later clicks.
          if(_global.GSForm == null)
         {
            _global.GSForm = new SITLForm();
         }

         Action act = () =>
         {
            _global.GSForm.Show();
            _global.GSForm.WindowState = FormWindowState.Normal;
         };
         // BeginInvoke posts the show to this window's message loop, so it runs after this handler
         // returns, and setting Normal restores the form if it was minimized.
         this.BeginInvoke(act);
      }

      internal static void configToolStripMenuItem_Click(object sender, EventArgs e)
      {
          string filePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\.wslconfig";
          // The default config is written only when no file exists, so an existing file is never
          // overwritten.
          if (!File.Exists(filePath))
          {
             string conf = "[wsl2]\r\n" +
                           "memory=2GB\r\n" +
                           "processors=16\r\n" +
                           "swap=1GB\r\n" +
                           "localhostForwarding=true";

             File.WriteAllText(filePath, conf);
          }

          using Process gProc = new Process();
          // For a profile folder P this gives /c code "P\.wslconfig". The quotes keep any spaces
          // in P intact, and CreateNoWindow hides the cmd console.
          string arg = "/c code " + "\"" + filePath + "\"";

          gProc.StartInfo.FileName = "cmd";
          gProc.StartInfo.Arguments = arg;
          gProc.StartInfo.CreateNoWindow = true;

          // The using block only releases this Process object when the method returns; the started
          // program keeps running.
          gProc.Start();
      }

      private void __mavlToolStripMenuItem_Click(object sender, EventArgs e)
      {
         __mavlToolStripMenuItem.Checked = true;
         __directToolStripMenuItem.Checked = false;

         // Saving at once keeps the stored mode in step with the checked item, and the Direct
         // handler below does the same.
         saveWinSettings();
      }

      private void __directToolStripMenuItem_Click(object sender, EventArgs e)
      {
         __directToolStripMenuItem.Checked = true;
         __mavlToolStripMenuItem.Checked = false;

         saveWinSettings();
      }

      protected override void OnSizeChanged(EventArgs e)
      {
         base.OnSizeChanged(e);

         // Integer division splits the height below the first view's top into three parts. With
         // groupBox1 at 881 and the designer top of 21, (881 - 21) / 3 = 286, which gives tops 0,
         // 292 and 584. After the first pass the top is 0, so later passes divide the whole
         // height.
         var height = (this.groupBox1.Height - this.__cvBridge1.Top) / 3;
         this.__cvBridge2.Height = this.__cvBridge3.Height = this.__cvBridge1.Height = height;
         this.__cvBridge1.Top = 0;
         this.__cvBridge2.Top = this.__cvBridge1.Bottom + 6;
         this.__cvBridge3.Top = this.__cvBridge2.Bottom + 6;
      }

      private void __exitToolStripMenuItem_Click_1(object sender, EventArgs e)
      {
         // Application.Exit closes the open forms, so the close overrides above also run.
         _global.ExitAll();
         Application.Exit();
      }
   }
}
