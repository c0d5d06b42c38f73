using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using FlasherBL.Reader;

namespace Tests.Reader
{
    /// <summary>
    /// Starts socat with a pseudo-terminal pair in a temp dir and the reader stand-in
    /// (stubs/ReaderStandIn) with the given options on its ReaderPort end; the flasher uses the
    /// HostPort end. Opening HostPort as a SerialPort needs the test process started with
    /// LD_PRELOAD of stubs/ReaderStandIn/bin/libptyshim.so.
    /// </summary>
    public sealed class CReaderStandIn : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        private readonly StringBuilder _output = new StringBuilder();
        private readonly Process _socat;
        private readonly Process _standIn;

        public string HostPort { get; }

        public string ReaderPort { get; }

        /// <summary>
        /// What the stand-in printed so far, one line per request and state change.
        /// </summary>
        public string Output
        {
            get { lock (_output) return _output.ToString(); }
        }

        public CReaderStandIn(params string[] options)
        {
            Directory.CreateDirectory(_dir);
            HostPort = Path.Combine(_dir, "host");
            ReaderPort = Path.Combine(_dir, "reader");
            _socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", HostPort, ReaderPort)) { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(HostPort) && File.Exists(ReaderPort)); i++)
            {
                Thread.Sleep(50);
            }
            // The test assembly runs from tests/bin/<Configuration>/<framework>/
            DirectoryInfo bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            string exe = Path.Combine(bin.Parent.Parent.Parent.Parent.FullName, "stubs", "ReaderStandIn", "bin", bin.Parent.Name, bin.Name, "ReaderStandIn.exe");
            _standIn = new Process { StartInfo = new ProcessStartInfo("mono", string.Format("{0} --pty {1} {2}", exe, ReaderPort, string.Join(" ", options))) { UseShellExecute = false, RedirectStandardOutput = true } };
            _standIn.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _standIn.Start();
            _standIn.BeginOutputReadLine();
            if (!WaitFor("ready"))
            {
                Dispose();
                throw new Exception("Reader stand-in did not start");
            }
        }

        /// <summary>
        /// Waits until the stand-in printed text; false after the timeout.
        /// </summary>
        public bool WaitFor(string text, int timeoutMs = 10000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!Output.Contains(text))
            {
                if (sw.ElapsedMilliseconds > timeoutMs)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Ends the stand-in; its pty pair stays, so the reader no longer answers.
        /// </summary>
        public void StopReader()
        {
            _standIn.Kill();
            _standIn.WaitForExit(2000);
        }

        public CSerialReader CreateSerialReader()
        {
            return new CSerialReader { Name = HostPort, Baudrate = "115200" };
        }

        public void Dispose()
        {
            foreach (Process process in new[] { _standIn, _socat })
            {
                try
                {
                    process.Kill();
                    process.WaitForExit(2000);
                }
                catch (Exception)
                {
                }
            }
            Directory.Delete(_dir, true);
        }
    }
}
