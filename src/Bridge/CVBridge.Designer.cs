namespace FenmeTec.Bridge
{
    partial class CVBridge
    {
        /// <summary> 
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.SplitContainer __splitContainer;
        private System.Windows.Forms.Button __connect_button;
        private System.Windows.Forms.ComboBox __baud;
        private System.Windows.Forms.TextBox __textBox;
        private System.Windows.Forms.Label __label;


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

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
			this.__splitContainer = new System.Windows.Forms.SplitContainer();
            this.__label = new System.Windows.Forms.Label();
            this.__connect_button = new System.Windows.Forms.Button();
            this.__baud = new System.Windows.Forms.ComboBox();
			this.__textBox = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.__splitContainer)).BeginInit();
            this.__splitContainer.Panel1.SuspendLayout();
			this.__splitContainer.Panel2.SuspendLayout();
			this.__splitContainer.SuspendLayout();
			this.SuspendLayout();
            // 
            // __splitContainer
            // 
            this.__splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.__splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.__splitContainer.IsSplitterFixed = true;
            this.__splitContainer.Location = new System.Drawing.Point(0, 0);
            this.__splitContainer.Name = "__splitContainer";
            this.__splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // __splitContainer.Panel1
            // 
            this.__splitContainer.Panel1.Controls.Add(this.__label);
            this.__splitContainer.Panel1.Controls.Add(this.__connect_button);
            this.__splitContainer.Panel1.Controls.Add(this.__baud);
            // 
            // __splitContainer.Panel2
            // 
            this.__splitContainer.Panel2.Controls.Add(this.__textBox);
            this.__splitContainer.Size = new System.Drawing.Size(530, 476);
            this.__splitContainer.SplitterDistance = 32;
            this.__splitContainer.TabIndex = 2;
            // 
            // __label
            // 
            this.__label.AutoSize = true;
            this.__label.Location = new System.Drawing.Point(186, 8);
            this.__label.Name = "__label";
            this.__label.Size = new System.Drawing.Size(0, 15);
            this.__label.TabIndex = 4;
            //
            // __connect_button
            // 
            this.__connect_button.Location = new System.Drawing.Point(122, 2);
            this.__connect_button.Name = "__connect_button";
            this.__connect_button.Size = new System.Drawing.Size(56, 28);
            this.__connect_button.TabIndex = 3;
            this.__connect_button.Text = "연결";
            this.__connect_button.UseVisualStyleBackColor = true;
            this.__connect_button.Click += new System.EventHandler(this.__connect_button_Click);
            // 
            // __baud
            // 
            this.__baud.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.__baud.FormattingEnabled = true;
            this.__baud.Items.AddRange(new object[] {
            "9600",
            "38400",
            "57600",
            "100000",
            "115200",
            "230400",
            "460800",
            "921600"});
            this.__baud.Location = new System.Drawing.Point(4, 4);
            this.__baud.Name = "__baud";
            this.__baud.Size = new System.Drawing.Size(110, 23);
            this.__baud.TabIndex = 2;
            this.__baud.SelectedIndexChanged += new System.EventHandler(this.__baud_SelectedIndexChanged);
            // 
            // __textBox
            // 
            this.__textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.__textBox.Location = new System.Drawing.Point(0, 0);
            this.__textBox.MaxLength = 0;
            this.__textBox.Multiline = true;
            this.__textBox.Name = "__textBox";
            this.__textBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.__textBox.Size = new System.Drawing.Size(530, 442);
            this.__textBox.TabIndex = 0;
            this.__textBox.WordWrap = false;
            // 
            // CVBridge
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.__splitContainer);
            this.Name = "CVBridge";
            this.Size = new System.Drawing.Size(530, 476);
            this.__splitContainer.Panel1.ResumeLayout(false);
            this.__splitContainer.Panel1.PerformLayout();
            this.__splitContainer.Panel2.ResumeLayout(false);
            this.__splitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.__splitContainer)).EndInit();
            this.__splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
