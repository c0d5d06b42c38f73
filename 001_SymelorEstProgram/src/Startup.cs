/*
 * Entry point that runs on an STA thread and hands the arguments to the single-instance wrapper.
 */
using System;
using System.Windows;

namespace Symelor.Est.Program
{
    class Startup
    {
        [STAThread]
        public static void Main(string[] args)
        {
            //Singleton
            SingleInstanceApplicationWrapper wrapper = new SingleInstanceApplicationWrapper();
            wrapper.Run(args);
        }
    }
}
