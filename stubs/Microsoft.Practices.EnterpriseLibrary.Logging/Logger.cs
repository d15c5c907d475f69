// Stand-in for the Logging Application Block's Logger facade: log entries go to System.Diagnostics.Trace.
namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    using System.Diagnostics;

    public static class Logger
    {
        /// <summary>Writes the message (its ToString()) to the trace listeners.</summary>
        public static void Write(object message)
        {
            Trace.WriteLine(message);
            Trace.Flush();
        }
    }
}
