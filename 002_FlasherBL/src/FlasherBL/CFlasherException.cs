/*
 * Defines the flasher's exception type with the three standard constructors, plus a static helper
 * that turns any exception and its full InnerException chain into text. DumpException writes the
 * outer exception, then walks the chain, passing each level to WriteExceptionInfo.
 */
using System;
using System.IO;

namespace FlasherBL
{
    /// <summary>
    /// Flasher exceptions
    /// </summary>
    public class CFlasherException : System.ApplicationException
    {

        public CFlasherException() :
            base()
        {
        }

        public CFlasherException(string message) :
            base(message)
        {
        }

        public CFlasherException(string message, Exception inner) :
            base(message, inner)
        {
        }

        /// <summary>
        /// Helper function to stringify exceptions.
        /// </summary>
        public static string DumpException (Exception ex)
        {
            var stringWriter = new StringWriter ();
            stringWriter.WriteLine ("--------- Outer Exception Data ---------");

            WriteExceptionInfo (stringWriter, ex);

            // The loop follows InnerException links until one is null, so an exception with two
            // nested inners gives one outer block and two inner blocks.
            ex = ex.InnerException;
            while (ex != null)
            {
                stringWriter.WriteLine ();
                stringWriter.WriteLine ("--------- Inner Exception Data ---------");
                WriteExceptionInfo (stringWriter, ex);
                ex = ex.InnerException;
            }

            return stringWriter.GetStringBuilder ().ToString ();
        }

        /// <summary>
        /// Writes five labeled lines, and a null Source or TargetSite prints as empty text.
        /// </summary>
        static void WriteExceptionInfo (StringWriter sw, Exception ex)
        {
            sw.WriteLine ("Message: {0}", ex.Message);
            sw.WriteLine ("Exception Type: {0}", ex.GetType ().FullName);
            sw.WriteLine ("Source: {0}", ex.Source);
            sw.WriteLine ("StackTrace: {0}", ex.StackTrace);
            sw.WriteLine ("TargetSite: {0}", ex.TargetSite);
        }
    }
}
