/*
 * Builds one Serilog logger at Debug level that writes to MeldatorFileSink and exposes it through
 * the static Instance, which stays null until CreateInstance runs.
 */
using Serilog;

namespace Meldator.Bim2.Common.Framework.Logger
{
    public class MeldatorLoggerFactory
    {
        public static MeldatorLoggerFactory Instance;
        public static void CreateInstance(string logDirectory, string software)
        {
            // A second call replaces Instance, creating another logger and log file.
            Instance = new MeldatorLoggerFactory(logDirectory, software);
        }
        
        /// <summary>
        /// Le logger
        /// </summary>
        private readonly ILogger _logger;

        public MeldatorLoggerFactory(string logDirectory, string software)
        {
            _logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .WriteTo.MeldatorFileSink(logDirectory, software)
            .CreateLogger();
        }

        public ILogger GetLogger()
        {
            return _logger;
        }
    }
}
