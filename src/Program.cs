/*
 * Holds the process-wide objects in the static _global class and starts the UI. Main creates six
 * bridge objects, indexed 0 to 5, and the shared serial port before running MainDock, so forms can
 * reach them through _global. ExitAll sets the Exiting flag, then closes the bridges, the serial
 * port and GSForm.
 */
using static FenmeTec.CP.cp_sbus;
using FenmeTec.Forms;
using FenmeTec.Serial;
using System.Threading;

namespace FenmeTec
{
    public class c_monitor_instance
    {
        public int WriteQueueCount = 0;
    }
    public static class _global
    {
        public static CPSerial? Serial;
        public static MainForm? MainForm;
        public static SITLForm? GSForm;
        
        public static void ExitAll()
        {
            Exiting = true;
            // Bridges are closed in index order with a 10 ms pause after each one, and null slots
            // are skipped.
            for(int i=0;i< mavBridge.Length; i++)
            {
                if (mavBridge[i] != null) { mavBridge[i].Close(false); }
                Thread.Sleep(10);
            }
            if(Serial != null) { Serial.Close(); }
            if(GSForm != null) { GSForm.Close(); }
        }
        public static deepbridge.MavBridge[] mavBridge = new deepbridge.MavBridge[6];
        public static bool Exiting = false;
        public static c_monitor_instance com = new c_monitor_instance();
        public static c_monitor_instance tcp = new c_monitor_instance();
    }
    static class Program
    {

        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            for (int i = 0; i < _global.mavBridge.Length; i++)
                _global.mavBridge[i] = new deepbridge.MavBridge(i);
            _global.Serial = new CPSerial();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // To customize application configuration such as set high DPI settings or default font,
            // see https://aka.ms/applicationconfiguration.
            ApplicationConfiguration.Initialize();
            Application.Run(new MainDock());

        }
        static void _sbus_SbusDataReceived(object? sender, SbusDataEventArgs e)
        {
            string msg = "channels: ";
            // Formats the first 16 channels as four-digit values separated by commas, so
            // e.Channels must hold at least 16 entries.
            for (int i = 0; i < 16; i++)
            {
                msg += string.Format("{0:0000},", e.Channels[i]);
            }
        }
    }
}
