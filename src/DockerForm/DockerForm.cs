/*
 * Builds the docking windows for a WinForms DockPanel layout. Each dock type fills its client area
 * with one control and takes a 16-pixel icon from DockIcons, which draws and caches each icon the
 * first time it is asked for. BridgeDockBase passes ID, console and rate views through to its
 * CVBridge, and it activates itself when that bridge reports a connection. FormImage is a fixed
 * dialog that shows one resource image and has a button that closes it. MavMonitorDock adds its
 * message list only once its control is created.
 */
using FenmeTec.Bridge;
using FenmeTec.Forms;
using FenmeTec.GS.UIControl;
using FenmeTec.Serial;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace FenmeTec.DockerForm
{
	// 도킹 창용 Icon을 코드로 합성한다 (이미지 리소스 없이 어두운 팔레트).
	// 16px 선 아이콘. 카테고리별로 다른 심볼을 그려 한 번에 구분되게 한다.
	public static class DockIcons
	{
		/// <summary>
		/// Light stroke colour and blue accent colour, shared by all four drawing methods.
		/// </summary>
		private static readonly Color Line = Color.FromArgb(0xE6, 0xED, 0xF3);
		private static readonly Color Accent = Color.FromArgb(0x4F, 0xC3, 0xF7);
		/// <summary>
		/// Holds rendered icons by key. Every access goes through _lock, so two threads asking for
		/// the same key at once still render and store only one Icon.
		/// </summary>
		private static readonly Dictionary<string, Icon> _cache = new Dictionary<string, Icon>();
		private static readonly object _lock = new object();

		public static Icon Devices { get { return Get("devices", DrawDevices); } }
		public static Icon Console { get { return Get("console", DrawConsole); } }
		public static Icon Bridge { get { return Get("bridge", DrawBridge); } }
		public static Icon Monitor { get { return Get("monitor", DrawMonitor); } }

		/// <summary>
		/// Returns the cached Icon for key and calls draw only when the key is absent. Every caller
		/// gets the same Icon instance for a given key, so callers share it rather than own it.
		/// </summary>
		private static Icon Get(string key, Action<Graphics> draw)
		{
			lock (_lock)
			{
				Icon cached;
				if (_cache.TryGetValue(key, out cached))
					return cached;
				Icon result = Render(draw);
				_cache[key] = result;
				return result;
			}
		}

		private static Icon Render(Action<Graphics> draw)
		{
			using (Bitmap bmp = new Bitmap(16, 16))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;
					g.Clear(Color.Transparent);
					draw(g);
				}
				// Icon.FromHandle does not take ownership of the native handle that GetHicon
				// creates. The clone is therefore what gets returned and cached, and the finally
				// block frees the handle even if cloning throws.
				IntPtr hIcon = bmp.GetHicon();
				try
				{
					using (Icon tmp = Icon.FromHandle(hIcon))
						return (Icon)tmp.Clone();
				}
				finally
				{
					DestroyIcon(hIcon);
				}
			}
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool DestroyIcon(IntPtr handle);

		// Hardware Devices: 라인 앞에 놓인 점 3개 목록
		private static void DrawDevices(Graphics g)
		{
			using (Pen line = new Pen(Line, 1.6f))
			using (Brush dot = new SolidBrush(Accent))
			{
				for (int i = 0; i < 3; i++)
				{
					// Rows sit 4.5 px apart: for i = 0, 1 and 2, y is 3.5, 8 and 12.5. The 2.4 px
					// dot spans y-1 to y+1.4 (2.5 to 4.9 on the first row), and the line runs from
					// x 6.5 to 14 just below y.
					float y = 3.5f + i * 4.5f;
					g.FillRectangle(dot, 2f, y - 1f, 2.4f, 2.4f);
					g.DrawLine(line, 6.5f, y + 0.2f, 14f, y + 0.2f);
				}
			}
		}

		// Serial Console: 터미널 프롬프트 (">_")
		private static void DrawConsole(Graphics g)
		{
			using (Pen frame = new Pen(Line, 1.4f))
			using (Pen prompt = new Pen(Accent, 1.8f))
			{
				g.DrawRectangle(frame, 1.5f, 2.5f, 13f, 11f);
				// The first two strokes meet at (7, 8.2) to form the '>' chevron, and the third is
				// the underscore along the prompt's base.
				g.DrawLine(prompt, 4.2f, 6.2f, 7f, 8.2f);
				g.DrawLine(prompt, 7f, 8.2f, 4.2f, 10.2f);
				g.DrawLine(prompt, 8.4f, 10.4f, 11.6f, 10.4f);
			}
		}

		// CV Bridge: 양방향 화살표
		private static void DrawBridge(Graphics g)
		{
			using (Pen line = new Pen(Line, 1.5f))
			using (Pen flow = new Pen(Accent, 1.5f))
			{
				// The upper arrow points right in the stroke colour, and the lower arrow points
				// left in the accent colour, mirroring it.
				g.DrawLine(line, 2f, 5.5f, 13f, 5.5f);
				g.DrawLine(line, 10.5f, 3.2f, 13.2f, 5.5f);
				g.DrawLine(line, 10.5f, 7.8f, 13.2f, 5.5f);
				g.DrawLine(flow, 3f, 10.5f, 14f, 10.5f);
				g.DrawLine(flow, 5.5f, 8.2f, 2.8f, 10.5f);
				g.DrawLine(flow, 5.5f, 12.8f, 2.8f, 10.5f);
			}
		}

		// Mavlink Monitor: 심장박동 (ECG)
		private static void DrawMonitor(Graphics g)
		{
			using (Pen pen = new Pen(Accent, 1.6f))
			{
				pen.LineJoin = LineJoin.Round;
				// A flat baseline at y 9, with a spike up to y 4 and down to y 13 between x 4.5
				// and 10. Round joins soften the sharp corners.
				g.DrawLines(pen, new PointF[]
				{
					new PointF(1.5f, 9f), new PointF(4.5f, 9f), new PointF(6.2f, 4f),
					new PointF(8.2f, 13f), new PointF(10f, 9f), new PointF(14.5f, 9f)
				});
			}
		}
	}

	/// <summary>
	/// These six types have no members of their own; all of their behaviour comes from
	/// BridgeDockBase.
	/// </summary>
	public class BridgeDock1 : BridgeDockBase
	{
	}

	public class BridgeDock2 : BridgeDockBase
	{
	}

	public class BridgeDock3 : BridgeDockBase
	{
	}

	public class BridgeDock4 : BridgeDockBase
	{
	}

	public class BridgeDock5 : BridgeDockBase
	{
	}

	public class BridgeDock6 : BridgeDockBase
	{
	}

	public class BridgeDockBase : DockContent
	{
		/// <summary>
		/// Owned bridge control. UpdateMdiDock, ConsoleView, RateView and ID all forward to it.
		/// </summary>
		private CVBridge _bridge = new CVBridge();

		public BridgeDockBase()
		{
			Icon = DockIcons.Bridge;

			// CVBridge 컨트롤을 창 전체에 채워서 추가
			_bridge.Dock = DockStyle.Fill;
			this.Controls.Add(_bridge);

			_bridge.OnConnected += _bridge_OnConnected;
			_bridge.OnDisconnected += _bridge_OnDisconnected;
		}

		public void UpdateMdiDock()
		{
			_bridge.UpdateMdiDock();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// BridgeDockBase
			// 
			this.ClientSize = new System.Drawing.Size(318, 274);
			this.Name = "BridgeDockBase";
			this.ResumeLayout(false);

		}

		private void _bridge_OnDisconnected(object? sender, EventArgs e)
		{
		}

		/// <summary>
		/// Makes this dock the active content when its bridge reports a connection; a disconnection
		/// leaves activation unchanged.
		/// </summary>
		private void _bridge_OnConnected(object? sender, EventArgs e)
		{
			Activate();
		}

		public TextBox ConsoleView
		{
			get { return _bridge.ConsoleView; }
		}
		public Label RateView
		{
			get { return _bridge.RateView; }
		}

		/// <summary>
		/// No ID is stored here; reads and writes go straight to the bridge.
		/// </summary>
		public int ID
		{
			get { return _bridge.ID; }
			set { _bridge.ID = value; }
		}

		public void SetTop()
		{

		}

	}

	public class ComDeviceDock : DockContent
	{
		private CPListview __listView = new CPListview();

		public ComDeviceDock()
		{
			Icon = DockIcons.Devices;

			// 장치 목록 컨트롤을 창 전체에 채워서 추가
			__listView.Dock = DockStyle.Fill;
			this.Controls.Add(__listView);
		}

	}

	public class ConsoleDock : DockContent
	{
		/// <summary>
		/// Public field, so owners can reach the CVConsole directly. Inside this class the name
		/// Console refers to this field, not System.Console.
		/// </summary>
		public CVConsole Console = new CVConsole();

		public ConsoleDock()
		{
			Icon = DockIcons.Console;

			// 콘솔 컨트롤을 창 전체에 채워서 추가
			Console.Dock = DockStyle.Fill;
			this.Controls.Add(Console);
		}
	}

	partial class FormImage
	{
		/// <summary>
		/// 필수 디자이너 변수입니다.
		/// </summary>
		private System.ComponentModel.IContainer? components = null;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormImage));
			this.__pictureBox = new System.Windows.Forms.PictureBox();
			this.button1 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.__pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// __pictureBox
			// 
			this.__pictureBox.Image = ((System.Drawing.Image?)(resources.GetObject("__pictureBox.Image")));
			this.__pictureBox.Location = new System.Drawing.Point(0, 0);
			this.__pictureBox.Name = "__pictureBox";
			this.__pictureBox.Size = new System.Drawing.Size(355, 719);
			this.__pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.__pictureBox.TabIndex = 0;
			this.__pictureBox.TabStop = false;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(141, 725);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 27);
			this.button1.TabIndex = 1;
			this.button1.Text = "확인";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// FormImage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(355, 756);
			this.ControlBox = false;
			this.Controls.Add(this.button1);
			this.Controls.Add(this.__pictureBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormImage";
			this.Text = "Ralvelia Link V2";
			this.Load += new System.EventHandler(this.FormImage_Load);
			((System.ComponentModel.ISupportInitialize)(this.__pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		private PictureBox __pictureBox;
		private Button button1;
	}

	public partial class FormImage : Form
	{
		public FormImage()
		{
			InitializeComponent();
		}

		private void FormImage_Load(object sender, EventArgs e)
		{

		}

		private void button1_Click(object sender, EventArgs e)
		{
			// ControlBox is off, so the title bar has no close box and this button is what closes
			// the dialog.
			Close();
		}
	}

	public class MavMonitorDock : DockContent
	{
		private ListMavlinkMessage ListMavlink;
		public MavMonitorDock()
		{
			Icon = DockIcons.Monitor;
		}
		protected override void OnCreateControl()
		{
			base.OnCreateControl();


			// The list is created here rather than in the constructor, so ListMavlink is null
			// until the dock's control is first created. Any code that reaches it earlier must
			// allow for that.
			ListMavlink = new ListMavlinkMessage();


			this.Controls.Add(ListMavlink);
			ListMavlink.Dock = DockStyle.Fill;
		}


		public void ListMavlinkMsg()
		{

		}

	}
}
