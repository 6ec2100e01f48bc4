// Stand-in for the SCADA host library's event log (Utils.Log, ILog, LogStub): lines with the
// time and the kind of each entry, appended to a text file.
using System;
using System.IO;
using System.Text;

namespace Utils
{
    /// <summary>
    /// Log appends each entry as a line to FileName under a lock and skips writing while FileName
    /// is empty. Full format prefixes the local time and &lt;kind&gt;, WriteBreak writes 80 dashes,
    /// and LogStub drops every entry.
    /// </summary>
    public interface ILog
    {
        void WriteAction(string text);

        void WriteError(string text);

        void WriteException(Exception ex, string errMsg = "", params object[] args);

        void WriteBreak();
    }

    public class LogStub : ILog
    {
        public void WriteAction(string text) { }

        public void WriteError(string text) { }

        public void WriteException(Exception ex, string errMsg = "", params object[] args) { }

        public void WriteBreak() { }
    }

    public class Log : ILog
    {
        public enum Formats { Simple, Full }

        private readonly object writeLock = new object();

        public Log(Formats format)
        {
            Format = format;
            Encoding = Encoding.UTF8;
            FileName = "";
        }

        public Formats Format { get; private set; }

        public Encoding Encoding { get; set; }

        public string FileName { get; set; }

        private void WriteLine(string line)
        {
            if (string.IsNullOrEmpty(FileName))
                return;

            byte[] bytes = Encoding.GetBytes(line + Environment.NewLine);

            lock (writeLock)
            {
                using (FileStream stream = new FileStream(FileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        private void Write(string kind, string text)
        {
            WriteLine(Format == Formats.Full ?
                DateTime.Now.ToString("yyyy'-'MM'-'dd HH':'mm':'ss") + " <" + kind + "> " + text : text);
        }

        public void WriteAction(string text)
        {
            Write("Action", text);
        }

        public void WriteError(string text)
        {
            Write("Error", text);
        }

        public void WriteException(Exception ex, string errMsg = "", params object[] args)
        {
            string msg = args == null || args.Length == 0 ? errMsg : string.Format(errMsg, args);
            Write("Exception", (string.IsNullOrEmpty(msg) ? "" : msg + ":" + Environment.NewLine) + ex);
        }

        public void WriteBreak()
        {
            WriteLine(new string('-', 80));
        }
    }
}
