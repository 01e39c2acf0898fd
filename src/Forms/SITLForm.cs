/*
 * Hosts a GSNetwork session in a dock window. The constructor points the network object at the
 * console box, the parameter list and the joystick menu, and registers the form globally as
 * GSForm. Loading starts WSL and HID handling, and the HID Refresh item is disabled while a HID
 * device is connected. Closing shuts the network down, clears the global reference and restores
 * the main form.
 */
using FenmeTec.GS;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using FenmeTec.GS.UIControl;
using System.Drawing;


namespace FenmeTec.Forms
{
	public class SITLForm : DockContent
	{
		/// <summary>
		/// 필수 디자이너 변수입니다.
		/// </summary>
		private System.ComponentModel.IContainer? components = null;
		private SplitContainer splitContainer1;
		private TextBox __wsl_textBox;
		private CPGList __cpgList;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem __fileFToolStripMenuItem;
		private ToolStripMenuItem __hIDJoystickToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem __exitxToolStripMenuItem;
		private ToolStripMenuItem __joystickToolStripMenuItem;

		private GSNetwork _net = new GSNetwork();

		public SITLForm()
		{
			InitializeComponent();

			// InitializeComponent must run first: these assignments hand designer-created controls
			// to _net and would pass nulls otherwise.
			_net.ViewParamTree = __cpgList;
			_net.ViewWSLConsole = __wsl_textBox;
			_net.OnHIDConnected += _net_OnHIDConnected;
			_net.OnHIDDisconnected += _net_OnHIDDisconnected;
			_net.MenuItem = __joystickToolStripMenuItem;

			// Makes this form reachable through _global; OnClosing sets the reference back to
			// null.
			_global.GSForm = this;
		}

		private void _net_OnHIDDisconnected(object? sender, EventArgs e)
		{
			__hIDJoystickToolStripMenuItem.Enabled = true;
		}

		/// <summary>
		/// HID Refresh stays disabled while a device is connected, and the disconnect handler
		/// re-enables it.
		/// </summary>
		private void _net_OnHIDConnected(object? sender, EventArgs e)
		{
			__hIDJoystickToolStripMenuItem.Enabled = false;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Startup order is WSL, then HID start, then an initial HID update, which is the same
			// call the HID Refresh menu item repeats.
			_net.WSLStart();
			_net.StartHID();
			_net.UpdateHID();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// Clears the global reference before closing the network. It then shows the main form
			// in normal state and calls EnableGSForm on it, skipping this when the main form is
			// missing or disposed.
			_global.GSForm = null;
			_net.Close();

			MainForm? __mf = _global.MainForm;

			if (__mf != null && !__mf.IsDisposed)
			{
				__mf.Show();
				__mf.WindowState = FormWindowState.Normal;
				__mf.EnableGSForm();
			}

		}
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			MainForm? __mf = _global.MainForm;

			if (__mf != null && !__mf.IsDisposed)
			{

				// Sets normal window state on the main form again once this form has closed.
				__mf.WindowState = FormWindowState.Normal;

			}
		}

		private void __hIDJoystickToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_net.UpdateHID();
		}

		private void __exitxToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// 사용 중인 모든 리소스를 정리합니다.
		/// </summary>
		/// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form 디자이너에서 생성한 코드

		/// <summary>
		/// 디자이너 지원에 필요한 메서드입니다. 
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
		/// </summary>
		private void InitializeComponent()
		{
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.__wsl_textBox = new System.Windows.Forms.TextBox();
			this.__cpgList = new FenmeTec.GS.UIControl.CPGList();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.__fileFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.__hIDJoystickToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.__exitxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.__joystickToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 24);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.__wsl_textBox);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.__cpgList);
			this.splitContainer1.Size = new System.Drawing.Size(684, 337);
			this.splitContainer1.SplitterDistance = 123;
			this.splitContainer1.TabIndex = 2;
			// 
			// __wsl_textBox
			// 
			this.__wsl_textBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.__wsl_textBox.Location = new System.Drawing.Point(0, 0);
			this.__wsl_textBox.Multiline = true;
			this.__wsl_textBox.Name = "__wsl_textBox";
			this.__wsl_textBox.ReadOnly = true;
			this.__wsl_textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.__wsl_textBox.Size = new System.Drawing.Size(684, 123);
			this.__wsl_textBox.TabIndex = 0;
			// 
			// __cpgList
			// 
			this.__cpgList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.__cpgList.Location = new System.Drawing.Point(0, 0);
			this.__cpgList.Name = "__cpgList";
			this.__cpgList.Size = new System.Drawing.Size(684, 210);
			this.__cpgList.TabIndex = 1;
			this.__cpgList.UseCompatibleStateImageBehavior = false;
			this.__cpgList.View = System.Windows.Forms.View.Details;
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.__fileFToolStripMenuItem,
			this.__joystickToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(684, 24);
			this.menuStrip1.TabIndex = 3;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// __fileFToolStripMenuItem
			// 
			this.__fileFToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.__hIDJoystickToolStripMenuItem,
			this.toolStripMenuItem1,
			this.__exitxToolStripMenuItem});
			this.__fileFToolStripMenuItem.Name = "__fileFToolStripMenuItem";
			this.__fileFToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
			this.__fileFToolStripMenuItem.Text = "File(&F)";
			// 
			// __hIDJoystickToolStripMenuItem
			// 
			this.__hIDJoystickToolStripMenuItem.Name = "__hIDJoystickToolStripMenuItem";
			this.__hIDJoystickToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
			this.__hIDJoystickToolStripMenuItem.Text = "HID Refresh";
			this.__hIDJoystickToolStripMenuItem.Click += new System.EventHandler(this.__hIDJoystickToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(135, 6);
			// 
			// __exitxToolStripMenuItem
			// 
			this.__exitxToolStripMenuItem.Name = "__exitxToolStripMenuItem";
			this.__exitxToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
			this.__exitxToolStripMenuItem.Text = "Exit (&x)";
			this.__exitxToolStripMenuItem.Click += new System.EventHandler(this.__exitxToolStripMenuItem_Click);
			// 
			// __joystickToolStripMenuItem
			// 
			this.__joystickToolStripMenuItem.Name = "__joystickToolStripMenuItem";
			this.__joystickToolStripMenuItem.Size = new System.Drawing.Size(60, 20);
			this.__joystickToolStripMenuItem.Text = "Joystick";
			// 
			// SITLForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(684, 361);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.MinimumSize = new System.Drawing.Size(700, 400);
			this.Name = "SITLForm";
			this.Text = "FormSITL";
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
