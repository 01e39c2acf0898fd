/*
 * Main docking window derived from MidDock. The constructor runs the base constructor and then
 * InitializeComponent, which creates a background worker and a dark docking theme object and sets
 * the window's size and title. Dispose releases the designer container before the base class.
 */
using FenmeTec.DockerForm;
using FenmeTec.GS.UIControl;

namespace FenmeTec.Forms
{
    public class MainDock : MidDock
    {
        private System.ComponentModel.IContainer components = null;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private WeifenLuo.WinFormsUI.Docking.VS2015DarkTheme vS2015DarkTheme1;

        public MainDock()
            : base()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Windows Form디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하면 안 됩니다.
        /// </summary>
        private void InitializeComponent()
        {
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.vS2015DarkTheme1 = new WeifenLuo.WinFormsUI.Docking.VS2015DarkTheme();
            this.SuspendLayout();
            // 
            // MainDock
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1247, 773);
            this.Name = "MainDock";
            this.Text = "QualaNo Gate";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


    }
}
