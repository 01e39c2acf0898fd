/*
 * Builds the main window's control tree. A menu strip sits above a split container. Its fixed left
 * panel holds the device list. Its right panel is a second split, with three stacked bridge views
 * on the left and a console on the right. The bridge views and the console start disabled. Menu
 * clicks and the Load event go to handlers in the other part of this class.
 */
namespace FenmeTec
{
   partial class MainForm
   {
      /// <summary>
      ///  Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      ///  Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         // Disposes the container only on an explicit dispose. When disposing is false, managed
         // objects are left alone and only the base class cleans up.
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Windows Form Designer generated code

      /// <summary>
      ///  Required method for Designer support - do not modify
      ///  the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         ListViewItem listViewItem1 = new ListViewItem(new string[] { "1", "COM1", "desc1" }, -1);
         ListViewItem listViewItem2 = new ListViewItem(new string[] { "2", "COM2", "desc2" }, -1);
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
         __split2 = new SplitContainer();
         __group_bridge = new GroupBox();
         button1 = new Button();
         __cvBridge3 = new Bridge.CVBridge();
         __cvBridge2 = new Bridge.CVBridge();
         __cvBridge1 = new Bridge.CVBridge();
         __groupBox_console = new GroupBox();
         cvConsole1 = new Serial.CVConsole();
         groupBox1 = new GroupBox();
         __list = new GS.UIControl.CPListview();
         __split1 = new SplitContainer();
         menuStrip1 = new MenuStrip();
         __fileToolStripMenuItem = new ToolStripMenuItem();
         __exitToolStripMenuItem = new ToolStripMenuItem();
         toolsToolStripMenuItem = new ToolStripMenuItem();
         __topMostToolStripMenuItem = new ToolStripMenuItem();
         toolStripMenuItem1 = new ToolStripSeparator();
         mavlinkBridgeToolStripMenuItem = new ToolStripMenuItem();
         __mavlToolStripMenuItem = new ToolStripMenuItem();
         __directToolStripMenuItem = new ToolStripMenuItem();
         sITLToolStripMenuItem = new ToolStripMenuItem();
         __toolStripTextBox = new ToolStripTextBox();
         __startWSLSITLToolStripMenuItem = new ToolStripMenuItem();
         configToolStripMenuItem = new ToolStripMenuItem();
         __testToolStripMenuItem = new ToolStripMenuItem();
         __setAfterToolStripMenuItem = new ToolStripMenuItem();
         ((System.ComponentModel.ISupportInitialize)__split2).BeginInit();
         __split2.Panel1.SuspendLayout();
         __split2.Panel2.SuspendLayout();
         __split2.SuspendLayout();
         __group_bridge.SuspendLayout();
         __groupBox_console.SuspendLayout();
         groupBox1.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)__split1).BeginInit();
         __split1.Panel1.SuspendLayout();
         __split1.Panel2.SuspendLayout();
         __split1.SuspendLayout();
         menuStrip1.SuspendLayout();
         SuspendLayout();
         // 
         // __split2
         // 
         __split2.Dock = DockStyle.Fill;
         __split2.FixedPanel = FixedPanel.Panel1;
         __split2.Location = new Point(0, 0);
         __split2.Name = "__split2";
         // 
         // __split2.Panel1
         // 
         __split2.Panel1.Controls.Add(__group_bridge);
         // 
         // __split2.Panel2
         // 
         __split2.Panel2.Controls.Add(__groupBox_console);
         __split2.Size = new Size(927, 881);
         __split2.SplitterDistance = 245;
         __split2.TabIndex = 0;
         // 
         // __group_bridge
         // 
         __group_bridge.Controls.Add(button1);
         __group_bridge.Controls.Add(__cvBridge3);
         __group_bridge.Controls.Add(__cvBridge2);
         __group_bridge.Controls.Add(__cvBridge1);
         __group_bridge.Dock = DockStyle.Fill;
         __group_bridge.Font = new Font("맑은 고딕", 10F, FontStyle.Regular, GraphicsUnit.Point);
         __group_bridge.Location = new Point(0, 0);
         __group_bridge.Name = "__group_bridge";
         __group_bridge.Size = new Size(245, 881);
         __group_bridge.TabIndex = 0;
         __group_bridge.TabStop = false;
         __group_bridge.Text = "Bridge";
         // 
         // button1
         // 
         button1.Location = new Point(90, 624);
         button1.Name = "button1";
         button1.Size = new Size(85, 36);
         button1.TabIndex = 3;
         button1.Text = "button1";
         button1.UseVisualStyleBackColor = true;
         // 
         // __cvBridge3
         // 
         __cvBridge3.Dock = DockStyle.Top;
         __cvBridge3.Enabled = false;
         __cvBridge3.ID = 0;
         __cvBridge3.Location = new Point(3, 363);
         __cvBridge3.Name = "__cvBridge3";
         __cvBridge3.Size = new Size(239, 171);
         __cvBridge3.TabIndex = 2;
         // 
         // __cvBridge2
         // 
         __cvBridge2.Dock = DockStyle.Top;
         __cvBridge2.Enabled = false;
         __cvBridge2.ID = 0;
         __cvBridge2.Location = new Point(3, 192);
         __cvBridge2.Name = "__cvBridge2";
         __cvBridge2.Size = new Size(239, 171);
         __cvBridge2.TabIndex = 1;
         // 
         // __cvBridge1
         // 
         __cvBridge1.Dock = DockStyle.Top;
         __cvBridge1.Enabled = false;
         __cvBridge1.ID = 0;
         __cvBridge1.Location = new Point(3, 21);
         __cvBridge1.Name = "__cvBridge1";
         __cvBridge1.Size = new Size(239, 171);
         __cvBridge1.TabIndex = 0;
         // 
         // __groupBox_console
         // 
         __groupBox_console.Controls.Add(cvConsole1);
         __groupBox_console.Dock = DockStyle.Fill;
         __groupBox_console.Font = new Font("맑은 고딕", 10F, FontStyle.Regular, GraphicsUnit.Point);
         __groupBox_console.Location = new Point(0, 0);
         __groupBox_console.Name = "__groupBox_console";
         __groupBox_console.Size = new Size(678, 881);
         __groupBox_console.TabIndex = 1;
         __groupBox_console.TabStop = false;
         __groupBox_console.Text = "Console";
         // 
         // cvConsole1
         // 
         cvConsole1.Dock = DockStyle.Fill;
         cvConsole1.Enabled = false;
         cvConsole1.Location = new Point(3, 21);
         cvConsole1.Name = "cvConsole1";
         cvConsole1.Size = new Size(672, 857);
         cvConsole1.TabIndex = 3;
         // 
         // groupBox1
         // 
         groupBox1.Controls.Add(__list);
         groupBox1.Dock = DockStyle.Fill;
         groupBox1.Font = new Font("맑은 고딕", 10F, FontStyle.Regular, GraphicsUnit.Point);
         groupBox1.Location = new Point(0, 0);
         groupBox1.Name = "groupBox1";
         groupBox1.Size = new Size(350, 881);
         groupBox1.TabIndex = 2;
         groupBox1.TabStop = false;
         groupBox1.Text = "Usb devices";
         // 
         // __list
         // 
         __list.Activation = ItemActivation.OneClick;
         __list.BackColor = SystemColors.Window;
         __list.BorderStyle = BorderStyle.None;
         __list.Dock = DockStyle.Fill;
         __list.Font = new Font("맑은 고딕", 10F, FontStyle.Regular, GraphicsUnit.Point);
         __list.ForeColor = SystemColors.WindowText;
         __list.GridLines = true;
         __list.HeaderStyle = ColumnHeaderStyle.Nonclickable;
         __list.HideSelection = true;
         listViewItem1.StateImageIndex = 0;
         listViewItem2.StateImageIndex = 0;
         __list.Items.AddRange(new ListViewItem[] { listViewItem1, listViewItem2 });
         __list.Location = new Point(3, 21);
         __list.Margin = new Padding(4);
         __list.MultiSelect = false;
         __list.Name = "__list";
         __list.ShowGroups = false;
         __list.Size = new Size(344, 857);
         __list.TabIndex = 5;
         __list.UseCompatibleStateImageBehavior = false;
         __list.View = View.Details;
         // 
         // __split1
         // 
         __split1.Dock = DockStyle.Fill;
         __split1.FixedPanel = FixedPanel.Panel1;
         __split1.Location = new Point(0, 24);
         __split1.Name = "__split1";
         // 
         // __split1.Panel1
         // 
         __split1.Panel1.Controls.Add(groupBox1);
         // 
         // __split1.Panel2
         // 
         __split1.Panel2.Controls.Add(__split2);
         __split1.Size = new Size(1281, 881);
         __split1.SplitterDistance = 350;
         __split1.TabIndex = 1;
         // 
         // menuStrip1
         // 
         menuStrip1.Items.AddRange(new ToolStripItem[] { __fileToolStripMenuItem, toolsToolStripMenuItem, sITLToolStripMenuItem, __testToolStripMenuItem });
         menuStrip1.Location = new Point(0, 0);
         menuStrip1.Name = "menuStrip1";
         menuStrip1.Size = new Size(1281, 24);
         menuStrip1.TabIndex = 0;
         menuStrip1.Text = "menuStrip1";
         // 
         // __fileToolStripMenuItem
         // 
         __fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { __exitToolStripMenuItem });
         __fileToolStripMenuItem.Name = "__fileToolStripMenuItem";
         __fileToolStripMenuItem.Size = new Size(51, 20);
         __fileToolStripMenuItem.Text = "File(&F)";
         // 
         // __exitToolStripMenuItem
         // 
         __exitToolStripMenuItem.Name = "__exitToolStripMenuItem";
         __exitToolStripMenuItem.Size = new Size(108, 22);
         __exitToolStripMenuItem.Text = "Exit(&X)";
         __exitToolStripMenuItem.Click += __exitToolStripMenuItem_Click_1;
         // 
         // toolsToolStripMenuItem
         // 
         toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { __topMostToolStripMenuItem, toolStripMenuItem1, mavlinkBridgeToolStripMenuItem });
         toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
         toolsToolStripMenuItem.Size = new Size(61, 20);
         toolsToolStripMenuItem.Text = "Tools(&T)";
         // 
         // __topMostToolStripMenuItem
         // 
         __topMostToolStripMenuItem.Name = "__topMostToolStripMenuItem";
         __topMostToolStripMenuItem.Size = new Size(121, 22);
         __topMostToolStripMenuItem.Text = "TopMost";
         __topMostToolStripMenuItem.CheckedChanged += __topMostToolStripMenuItem_CheckedChanged;
         __topMostToolStripMenuItem.Click += __topMostToolStripMenuItem_Click;
         // 
         // toolStripMenuItem1
         // 
         toolStripMenuItem1.Name = "toolStripMenuItem1";
         toolStripMenuItem1.Size = new Size(118, 6);
         // 
         // mavlinkBridgeToolStripMenuItem
         // 
         mavlinkBridgeToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { __mavlToolStripMenuItem, __directToolStripMenuItem });
         mavlinkBridgeToolStripMenuItem.Name = "mavlinkBridgeToolStripMenuItem";
         mavlinkBridgeToolStripMenuItem.Size = new Size(121, 22);
         mavlinkBridgeToolStripMenuItem.Text = "Bridge";
         // 
         // __mavlToolStripMenuItem
         // 
         __mavlToolStripMenuItem.Name = "__mavlToolStripMenuItem";
         __mavlToolStripMenuItem.Size = new Size(116, 22);
         __mavlToolStripMenuItem.Text = "Mavlink";
         __mavlToolStripMenuItem.Click += __mavlToolStripMenuItem_Click;
         // 
         // __directToolStripMenuItem
         // 
         __directToolStripMenuItem.Name = "__directToolStripMenuItem";
         __directToolStripMenuItem.Size = new Size(116, 22);
         __directToolStripMenuItem.Text = "Direct";
         __directToolStripMenuItem.Click += __directToolStripMenuItem_Click;
         // 
         // sITLToolStripMenuItem
         // 
         sITLToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { __toolStripTextBox, __startWSLSITLToolStripMenuItem, configToolStripMenuItem });
         sITLToolStripMenuItem.Name = "sITLToolStripMenuItem";
         sITLToolStripMenuItem.Size = new Size(56, 20);
         sITLToolStripMenuItem.Text = "SITL(&S)";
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
         __startWSLSITLToolStripMenuItem.Click += __startWSLSITLToolStripMenuItem_Click;
         // 
         // configToolStripMenuItem
         // 
         configToolStripMenuItem.Name = "configToolStripMenuItem";
         configToolStripMenuItem.Size = new Size(160, 22);
         configToolStripMenuItem.Text = "Config";
         configToolStripMenuItem.Click += configToolStripMenuItem_Click;
         // 
         // __testToolStripMenuItem
         // 
         __testToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { __setAfterToolStripMenuItem });
         __testToolStripMenuItem.Name = "__testToolStripMenuItem";
         __testToolStripMenuItem.Size = new Size(40, 20);
         __testToolStripMenuItem.Text = "Test";
         // 
         // __setAfterToolStripMenuItem
         // 
         __setAfterToolStripMenuItem.Name = "__setAfterToolStripMenuItem";
         __setAfterToolStripMenuItem.Size = new Size(117, 22);
         __setAfterToolStripMenuItem.Text = "SetAfter";
         // 
         // MainForm
         // 
         AutoScaleDimensions = new SizeF(9F, 21F);
         AutoScaleMode = AutoScaleMode.Font;
         ClientSize = new Size(1281, 905);
         Controls.Add(__split1);
         Controls.Add(menuStrip1);
         Font = new Font("맑은 고딕", 12F, FontStyle.Regular, GraphicsUnit.Point);
         Icon = (Icon)resources.GetObject("$this.Icon");
         Margin = new Padding(4);
         MaximizeBox = false;
         MinimumSize = new Size(850, 500);
         Name = "MainForm";
         Text = "QualaNo Gate (v0.2)";
         Load += MainForm_Load;
         __split2.Panel1.ResumeLayout(false);
         __split2.Panel2.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)__split2).EndInit();
         __split2.ResumeLayout(false);
         __group_bridge.ResumeLayout(false);
         __groupBox_console.ResumeLayout(false);
         groupBox1.ResumeLayout(false);
         __split1.Panel1.ResumeLayout(false);
         __split1.Panel2.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)__split1).EndInit();
         __split1.ResumeLayout(false);
         menuStrip1.ResumeLayout(false);
         menuStrip1.PerformLayout();
         ResumeLayout(false);
         PerformLayout();
      }

      #endregion
      private SplitContainer __split2;
      private GroupBox __group_bridge;
      /// <summary>
      /// All three bridge views start disabled with ID 0, and OnSizeChanged recomputes their
      /// heights and tops.
      /// </summary>
      private Bridge.CVBridge __cvBridge3;
      private Bridge.CVBridge __cvBridge2;
      private Bridge.CVBridge __cvBridge1;
      private GroupBox __groupBox_console;
      private Serial.CVConsole cvConsole1;
      private GroupBox groupBox1;
      private GS.UIControl.CPListview __list;
      private SplitContainer __split1;
      private ToolStripMenuItem __fileToolStripMenuItem;
      private ToolStripMenuItem __exitToolStripMenuItem;
      private ToolStripMenuItem toolsToolStripMenuItem;
      private ToolStripMenuItem __topMostToolStripMenuItem;
      private ToolStripSeparator toolStripMenuItem1;
      private ToolStripMenuItem mavlinkBridgeToolStripMenuItem;
      private ToolStripMenuItem __mavlToolStripMenuItem;
      private ToolStripMenuItem __directToolStripMenuItem;
      private ToolStripMenuItem sITLToolStripMenuItem;
      private ToolStripTextBox __toolStripTextBox;
      private ToolStripMenuItem __startWSLSITLToolStripMenuItem;
      private ToolStripMenuItem configToolStripMenuItem;
      private ToolStripMenuItem __testToolStripMenuItem;
      private MenuStrip menuStrip1;
      private ToolStripMenuItem __setAfterToolStripMenuItem;
      private Button button1;
   }
}
