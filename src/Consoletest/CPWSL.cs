/*
 * Runs the `wsl` command with redirected standard input, output and error, and drives a vehicle
 * simulator through it. After changing into the given folder, it starts the simulator script and
 * then forwards lines typed on the process console into the shell. The stdout and stderr reader
 * threads echo every line to `ViewConsole`, or to standard output when no view is set. The stdout
 * reader sets `IsStarted` and raises `OnSITLStarted` once a line holds the readiness marker, and
 * `Command` only writes after that. `Start` blocks until the process exits. `Release` clears the
 * shared running flag so the loops stop, then kills the process tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Consoletest {
    public class CPWSL {

        private Process _process = new Process();
        private bool _isRunning = false;
        private bool _isexit = false;

        public event EventHandler? OnSITLStarted;
        public event EventHandler? OnSITLClosed;
        /// <summary>
        /// The flag is cleared first so the worker loops stop at their next check. `HasExited`
        /// throws `InvalidOperationException` when no process was ever started, which is treated as
        /// nothing to release.
        /// </summary>
        public void Release() {

            _isRunning = false;

            try { 
                if(_process == null ||  _process.HasExited) return;
            }
            catch(InvalidOperationException) {
                return;
            }
            

            try {
                // Passing true kills the whole process tree under `wsl`, including the simulator
                // it launched. Any failure in the kill or in the 3-second wait is swallowed.
                _process.Kill(true);
                _process.WaitForExit(3000);
            }
            catch { }

            _isexit = true;


        }

        public bool Running { get { return _isRunning; } }  

        /// <summary>
        /// Commands sent before the startup marker has appeared are silently dropped.
        /// </summary>
        public void Command(string cmd) {
            if(IsStarted){
                if(_writer.BaseStream.CanWrite){

                    bash(cmd);
                }
            }
        }
        

        StreamWriter _writer;
        StreamReader _reader;
        StreamReader _errReader;
        /// <summary>
        /// `IsArming` is set by the stdout reader when a line contains "ARMED".
        /// </summary>
        struct s_sitl{
            public bool IsArming;
            public bool flying;
        }
        s_sitl _sitl;

        /// <summary>
        /// Written by the stdout reader thread and by `Start`, and read by `Command` on the
        /// caller's thread.
        /// </summary>
        public bool IsStarted = false;
        public System.Windows.Forms.TextBox? ViewConsole{ get; set;}

        Thread[] _threads  = new Thread[4];
        /// <summary>
        /// Blocks the calling thread until `wsl` exits, so calling it on a UI thread freezes that
        /// thread for the whole session.
        /// </summary>
        public void Start(string path) {

            _process.StartInfo.FileName = "wsl";
            _process.StartInfo.RedirectStandardInput  = true;
            _process.StartInfo.RedirectStandardError  = true;
            _process.StartInfo.RedirectStandardOutput = true;
            _process.StartInfo.UseShellExecute = false;
            _process.StartInfo.CreateNoWindow  = true;
            _process.OutputDataReceived    += _process_OutputDataReceived;            
            _process.Start();

            // Redirection
            _writer    = _process.StandardInput;
            _reader    = _process.StandardOutput;
            _errReader = _process.StandardError;

            _isRunning = true;
            string cmd = "";
            IsStarted = false;
            // all command 
            _threads[0] = new Thread(()=>{
                bash("cd ~");
                bash("cd " + shellQuote(path));
                bash("./Tools/autotest/sim_vehicle.py -v ArduCopter -L IXVADOR");
                while(_isRunning){
                    cmd = Console.ReadLine();
                    if(cmd == "exit") _isRunning = false;

                    if(cmd != null){
                        bash(cmd);
                    }
                    Thread.Sleep(100);
                }
            });
            // std output
            _threads[1] = new Thread(()=>{
                while(_isRunning){
                    string? line = _reader.ReadLine();   
                    if(line == null) break; 
                    appendConsole(line);                    
                    sleep(10);
                    if( line.IndexOf("source_system=255") > -1 ){
                        if(OnSITLStarted != null){
                            OnSITLStarted(this, EventArgs.Empty);
                        }
                        IsStarted = true;
                    }
                    if(line.IndexOf("ARMED") > -1){
                        _sitl.IsArming = true;
                    }
                }
            });
            // error
            _threads[2] = new Thread(()=>{
                while(_isRunning){
                    string? line = _errReader.ReadLine();   
                    if(line == null) break;  
                    appendConsole(line);     
                    sleep(10);
                }
            });
            _threads[3] = new Thread(()=>{                
            });
            
            // Background threads so a reader blocked in `ReadLine` does not keep the application
            // alive.
            for(int i=0; i<_threads.Length; i++){
                _threads[i].IsBackground = true;
                _threads[i].Start();
            }

            _process.WaitForExit();
            IsStarted = false;

        
            // Waits up to 3 seconds per thread, so a thread still blocked on console input delays
            // shutdown but does not hang it.
            for(int i=0; i<_threads.Length; i++){
                _threads[i].Join(3000);
            }

            if(OnSITLClosed != null){
                OnSITLClosed(this,EventArgs.Empty);
            }

            try {
                _process.WaitForExit(3000);  // 3 seconds 
            }catch { }

            _isexit = true;

        }

        /// <summary>
        /// Wraps the value in single quotes and turns each embedded quote into '\'' (close, escaped
        /// quote, reopen). For example, `a'b` becomes `'a'\''b'` and `~/ardupilot` becomes
        /// `~/'ardupilot'`. Null or empty yields "", so the command becomes a bare `cd`, which goes
        /// to the home folder.
        /// </summary>
        private static string shellQuote(string? value){
            if(string.IsNullOrEmpty(value)) return "";
            // A leading ~/ stays outside the quotes so the shell still expands it to the home folder.
            if(value.StartsWith("~/")) return "~/" + shellQuote(value.Substring(2));
            return "'" + value.Replace("'", "'\\''") + "'";
        }

        private void sleep(int milliseconds){
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Uses a bare "\n" so the Linux shell sees a Unix line ending whatever the host platform.
        /// </summary>
        private void bash(string cmd){
            _writer.Write(cmd + "\n");
        }

        private void _process_OutputDataReceived(object sender, DataReceivedEventArgs e) {
            if(e == null) return;
            if(e.Data == null) return;
            Console.WriteLine(e.Data);
        }


        /// <summary>
        /// Reader threads are not the UI thread, so the append is queued with `BeginInvoke`. The
        /// view is checked again inside the delegate because the property may have been cleared by
        /// the time it runs.
        /// </summary>
        private void appendConsole(string str){
            if(ViewConsole != null){
                str += Environment.NewLine;
                Action act = new Action(delegate(){
                    if(ViewConsole != null){
                        ViewConsole.AppendText(str);
                    }
                });
                if(ViewConsole.InvokeRequired){
                    ViewConsole.BeginInvoke(act);
                }
                else {
                    act();
                }
            }
            else {
                Console.Write(str);
            }
        }
        

    }
}
