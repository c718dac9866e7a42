using Serilog.Core;
using Serilog.Events;
using System;
using System.IO;

namespace Meldator.Bim2.Common.Framework.Logger
{
    public class MeldatorFileSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;
        private readonly string LogFile;
        private readonly object _lock = new object();

        public MeldatorFileSink(string logDirectory, string software, IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;

            // The file name is fixed once per sink, so every event from this instance lands in one
            // file; two sinks created within the same second for the same software share a file.
            string logFileName = string.Format("{0}_{1:yyyyMMdd_HHmmss}.log", software.ToUpper(), DateTime.Now);
            LogFile = Path.Combine(logDirectory, logFileName);
            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }
        }

        public void Emit(LogEvent logEvent)
        {
            string message = logEvent.RenderMessage(_formatProvider);
            // The file is opened and closed for each event, so nothing stays buffered and the file
            // is not held open between writes. One event is written at a time.
            lock (_lock)
            using (StreamWriter sw = File.AppendText(LogFile))
            {
                sw.WriteLine(String.Format("{0:HH:mm:ss} [{1}] {2}", logEvent.Timestamp, logEvent.Level, message));
            }
        }
    }
}
