/*
 * Registers MeldatorFileSink through Serilog's WriteTo syntax, passing its three arguments
 * straight to the sink's constructor.
 */
using Serilog;
using Serilog.Configuration;
using Serilog.Events;
using Serilog.Core;
using System;

namespace Meldator.Bim2.Common.Framework.Logger
{
    public static class MeldatorFileSinkExtensions
    {
        public static LoggerConfiguration MeldatorFileSink(this LoggerSinkConfiguration loggerConfiguration, string logDirectory, string software, IFormatProvider formatProvider = null)
        {
            // Each call creates a separate sink with its own timestamped file.
            return loggerConfiguration.Sink(new MeldatorFileSink(logDirectory, software, formatProvider));
        }
    }
}
