// Stand-in for Serilog.Settings.AppSettings (the package is not served here).
// ReadFrom.AppSettings() applies the "serilog:minimum-level" key of the program's app.config appSettings.
using System;
using System.Configuration;

using Serilog.Configuration;
using Serilog.Events;

namespace Serilog
{
    public static class AppSettingsExtensions
    {
        public static LoggerConfiguration AppSettings(this LoggerSettingsConfiguration settingConfiguration)
            => settingConfiguration.Settings(new AppSettingsSettings());

        class AppSettingsSettings : ILoggerSettings
        {
            public void Configure(LoggerConfiguration loggerConfiguration)
            {
                string level = ConfigurationManager.AppSettings["serilog:minimum-level"];
                if (Enum.TryParse(level, true, out LogEventLevel minimumLevel))
                {
                    loggerConfiguration.MinimumLevel.Is(minimumLevel);
                }
            }
        }
    }
}
