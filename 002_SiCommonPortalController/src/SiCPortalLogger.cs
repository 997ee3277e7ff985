/*
 * Gives the whole controller one shared logger whose methods differ only in the level tag they
 * pass to a single formatter. Output goes wherever the process's Trace listeners send it.
 */
using System;
using System.Diagnostics;

namespace SiCommonPortalController
{
    /// <summary>
    /// Writes one line per call, with time, level and text, through System.Diagnostics.Trace.
    /// </summary>
    public class SiCPortalLogger
    {
        public static SiCPortalLogger Instance { get; } = new SiCPortalLogger();

        public void Debug(string text) { write("DEBUG", text); }

        public void Info(string text) { write("INFO", text); }

        public void Warn(string text) { write("WARN", text); }

        public void Warn(string text, Exception exception) { write("WARN", text + ": " + exception); }

        public void Error(string text) { write("ERROR", text); }

        public void Error(Exception exception) { write("ERROR", exception.ToString()); }

        public void EnterCall(string text) { write("ENTER", text); }

        public void LeaveCall(string text) { write("LEAVE", text); }

        private void write(string level, string text)
        {
            // Each line is local time to the millisecond, the level tag and the text, separated by
            // single spaces; the controller tests capture these lines through a listener.
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}", DateTime.Now, level, text));
        }
    }
}
