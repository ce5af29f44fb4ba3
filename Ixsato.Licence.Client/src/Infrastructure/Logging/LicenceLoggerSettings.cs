/*
 * Bundles the file logger's tuning values: file size limit, retention, flush and enqueue timing,
 * queue and buffer sizes, the verbose trigger file name, the file name pattern and the minimum
 * level.
 */
using Ixsato.Licence.Client.Application.Ports;

namespace Ixsato.Licence.Client.Infrastructure.Logging
{
    public class LicenceLoggerSettings
    {
        public long MaxFileSizeBytes { get; set; }
        public int RetentionDays { get; set; }
        public int FlushIntervalMs { get; set; }
        public int MaxQueueSize { get; set; }
        public string VerboseTriggerFileName { get; set; }
        public string LogFilePattern { get; set; }
        public string LogDirectory { get; set; }
        public string Version { get; set; }
        public LogLevel MinimumLevel { get; set; }
        public int FlushTimeoutMs { get; set; }
        public int EnqueueTimeoutMs { get; set; }
        public int BufferSize { get; set; }
        /// <summary>
        /// Returns a new instance on each access, so changing one copy doesn't alter later
        /// defaults. MaxFileSizeBytes works out to 10 MiB (10485760) and LogDirectory is left null.
        /// </summary>
        public static LicenceLoggerSettings Default => new LicenceLoggerSettings
        {
            MaxFileSizeBytes = 10 * 1024 * 1024,
            RetentionDays = 2,
            FlushIntervalMs = 5000,
            MaxQueueSize = 10000,
            VerboseTriggerFileName = "licence.verbose.enable.txt",
            LogFilePattern = "NewLicenceSystem_{0:yyyy-MM-dd}.log",
            Version = string.Empty,
            MinimumLevel = LogLevel.Debug,
            FlushTimeoutMs = 5000,
            EnqueueTimeoutMs = 100,
            BufferSize = 100
        };
    }
}
