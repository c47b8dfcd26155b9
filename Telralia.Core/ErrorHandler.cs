using System;
using System.Diagnostics;

namespace Telralia.Core
{
    public static class ErrorHandler
    {
        /// <summary>
        /// Rethrows only for fatal errors while a debugger is attached; otherwise the exception is
        /// dropped here.
        /// </summary>
        public static void HandleException (object sender, Exception e, bool fatal = false, string userMessage = null)
        {
            // The *only* place the app should catch exceptions is at the highest level of the
            // chain, and anywhere lower down it should simply allow the exception to pass to
            // the higher levels.
            if (Debugger.IsAttached && fatal)
                throw e;
        }
    }
}
