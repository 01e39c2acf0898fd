/*
 * Subclasses the WinForms timer, adding nothing beyond the base constructor.
 */
using System.Windows.Forms;

namespace FenmeTec.CP
{
    internal class CP_Timer : System.Windows.Forms.Timer
    {
        public CP_Timer() : base()
        {
        }
    }
}
