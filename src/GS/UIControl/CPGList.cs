/*
 * A ListView preset to Details view with four columns, No, Name, Value and Desc, at fixed widths.
 * GSNetwork finds rows by column 1 and writes values into column 2, so the column order must stay
 * as is.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenmeTec.GS.UIControl
{
    public class CPGList : ListView
    {
        public CPGList()
        {
            // Details view is needed for the columns to show at all; the other views do not
            // display them.
            this.View = View.Details;
            this.Columns.Add("No");
            this.Columns.Add("Name");
            this.Columns.Add("Value");
            this.Columns.Add("Desc");

            this.Columns[0].Width = 20;
            this.Columns[1].Width = 60;
            this.Columns[2].Width = 210;
            this.Columns[3].Width = 55;

            InitializeComponent();
        }
        private System.ComponentModel.IContainer? components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CPGList
            // 
            this.Name = "CPGList";
            this.Size = new System.Drawing.Size(588, 490);
            this.ResumeLayout(false);

        }

        #endregion



    }
}
