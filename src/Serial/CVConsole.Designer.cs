namespace FenmeTec.Serial
{
    partial class CVConsole
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            __connect_button = new System.Windows.Forms.Button();
            __baud = new System.Windows.Forms.ComboBox();
            __textBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            splitContainer1.IsSplitterFixed = true;
            splitContainer1.Location = new System.Drawing.Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(__connect_button);
            splitContainer1.Panel1.Controls.Add(__baud);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(__textBox);
            splitContainer1.Size = new System.Drawing.Size(535, 584);
            splitContainer1.SplitterDistance = 32;
            splitContainer1.TabIndex = 3;
            // 
            // __connect_button
            // 
            __connect_button.Location = new System.Drawing.Point(176, 2);
            __connect_button.Name = "__connect_button";
            __connect_button.Size = new System.Drawing.Size(56, 28);
            __connect_button.TabIndex = 3;
            __connect_button.Text = "연결";
            __connect_button.UseVisualStyleBackColor = true;
            __connect_button.Click += __connect_button_Click;
            // 
            // __baud
            // 
            __baud.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            __baud.FormattingEnabled = true;
            __baud.Items.AddRange(new object[] { "9600", "38400", "57600", "100000", "115200", "230400", "460800", "921600" });
            __baud.Location = new System.Drawing.Point(4, 4);
            __baud.Name = "__baud";
            __baud.Size = new System.Drawing.Size(164, 23);
            __baud.TabIndex = 2;
            __baud.SelectedIndexChanged += __baud_SelectedIndexChanged;
            // 
            // __textBox
            // 
            __textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            __textBox.Location = new System.Drawing.Point(0, 0);
            __textBox.MaxLength = 0;
            __textBox.Multiline = true;
            __textBox.Name = "__textBox";
            __textBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            __textBox.Size = new System.Drawing.Size(535, 550);
            __textBox.TabIndex = 0;
            __textBox.WordWrap = false;
            // 
            // CVConsole
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(splitContainer1);
            Name = "CVConsole";
            Size = new System.Drawing.Size(535, 584);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button __connect_button;
        private System.Windows.Forms.ComboBox __baud;
        private System.Windows.Forms.TextBox __textBox;
    }
}
