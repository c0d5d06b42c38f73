/*
 * Keeps one running instance: the first launch creates and runs the WPF application, and later
 * launches are forwarded to it to bring its window forward and handle their command line.
 */
using System.Timers;
using Microsoft.VisualBasic.ApplicationServices;

namespace Symelor.Est.Program
{
    class SingleInstanceApplicationWrapper : WindowsFormsApplicationBase
    {
        private EstApplication _EstApplication;

        private EstApplication EstApplication
        {
            get { return _EstApplication; }
            set { _EstApplication = value; }
        }

        public SingleInstanceApplicationWrapper()
        {
            this.IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            this.EstApplication = new EstApplication();
            if (eventArgs.CommandLine != null && eventArgs.CommandLine.Count > 0)
            {
                this.EstApplication.StartingParameter = eventArgs.CommandLine;
            }
            this.EstApplication.Run();
            // Run returns only when the WPF application exits; returning false stops the base
            // class from starting its own message loop.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            this.EstApplication.Activate();
            if (eventArgs.CommandLine != null && eventArgs.CommandLine.Count > 0)
            {
                this.EstApplication.HandleParameter(eventArgs.CommandLine);
            }

        }
    }
}
