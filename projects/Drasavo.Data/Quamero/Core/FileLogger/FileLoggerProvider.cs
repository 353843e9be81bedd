using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Quamero.Core.FileLogger
{
    /// <summary>
    /// Writes every log line to Folder/FileName.log. Once that file reaches MaxFileSizeInMB it is
    /// renamed to FileName_{time in FileNameFormat}.log and handed to OnUpload (by default an upload to
    /// Bucket, when one is set); only the newest RetainPolicyFileCount rolled files are kept.
    /// </summary>
    [ProviderAlias("File")]
    public class FileLoggerProvider : ILoggerProvider
    {
        private readonly ConcurrentDictionary<string, Logger> loggers = new ConcurrentDictionary<string, Logger>();
        private readonly object fileLock = new object();
        private readonly IDisposable optionsReloadToken;
        private FileLoggerOptions options;
        private StreamWriter writer;
        private string currentPath;
        private Task uploads = Task.CompletedTask;
        private readonly ConcurrentDictionary<string, bool> waitingUploads = new ConcurrentDictionary<string, bool>();
        private string lastStamp;
        private int rollsInStamp;

        /// <summary>
        /// Called with each rolled file; set to null to keep rolled files local only.
        /// </summary>
        public OnUpload OnUpload { get; set; }

        public FileLoggerProvider(IOptionsMonitor<FileLoggerOptions> options)
        {
            this.options = options.CurrentValue;
            optionsReloadToken = options.OnChange(o =>
            {
                lock (fileLock)
                {
                    CloseFile();
                    this.options = o;
                }
            });
            OnUpload = UploadToBucket;
        }

        public ILogger CreateLogger(string categoryName)
        {
            return loggers.GetOrAdd(categoryName, name => new Logger(this, name));
        }

        // --- writing

        private void Write(string category, LogLevel logLevel, EventId eventId, string message, Exception exception)
        {
            var line = new StringBuilder();
            line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(" [").Append(logLevel).Append("] ").Append(category);
            if (eventId.Id != 0)
                line.Append('[').Append(eventId.Id).Append(']');
            line.Append(": ").Append(message);
            if (exception != null)
                line.AppendLine().Append(exception);

            lock (fileLock)
            {
                try
                {
                    OpenFile();
                    writer.WriteLine(line.ToString());
                    writer.Flush();
                    if (writer.BaseStream.Length >= options.MaxFileSizeInMB * 1024L * 1024L)
                        Roll();
                }
                catch (IOException ex)
                {
                    Console.WriteLine("File logger: " + ex.Message);
                }
            }
        }

        private string BaseName => string.IsNullOrEmpty(options.FileName) ? "log" : options.FileName;

        private void OpenFile()
        {
            if (writer != null)
                return;
            Directory.CreateDirectory(options.Folder);
            currentPath = Path.Combine(options.Folder, BaseName + ".log");
            var stream = new FileStream(currentPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            writer = new StreamWriter(stream, new UTF8Encoding(false));
        }

        private void CloseFile()
        {
            writer?.Dispose();
            writer = null;
        }

        // --- rolling

        private void Roll()
        {
            CloseFile();

            // Several rolls within one time stamp get _1, _2...: a name once used is not used again
            // even after the retain policy deleted that file, so an upload never replaces another.
            var stamp = DateTime.Now.ToString(options.FileNameFormat);
            rollsInStamp = stamp == lastStamp ? rollsInStamp + 1 : 0;
            lastStamp = stamp;
            var rolled = Path.Combine(options.Folder, BaseName + "_" + stamp + (rollsInStamp == 0 ? "" : "_" + rollsInStamp) + ".log");
            while (File.Exists(rolled))
                rolled = Path.Combine(options.Folder, BaseName + "_" + stamp + "_" + ++rollsInStamp + ".log");
            File.Move(currentPath, rolled);

            // Uploads run one after another in the background; the retain policy runs after each
            // and spares the files still waiting, so none is deleted before it has been handed on.
            var upload = OnUpload;
            if (upload == null)
            {
                DeleteOldFiles(options);
                return;
            }
            var current = options;
            waitingUploads[rolled] = true;
            uploads = uploads.ContinueWith(async t =>
            {
                try
                {
                    await upload(rolled);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("File logger upload: " + ex.Message);
                }
                waitingUploads.TryRemove(rolled, out _);
                DeleteOldFiles(current);
            }).Unwrap();
        }

        /// <summary>
        /// Keeps the newest RetainPolicyFileCount rolled files (by write time) and deletes the rest.
        /// </summary>
        private void DeleteOldFiles(FileLoggerOptions options)
        {
            var baseName = string.IsNullOrEmpty(options.FileName) ? "log" : options.FileName;
            var old = new DirectoryInfo(options.Folder).GetFiles(baseName + "_*.log")
                .OrderByDescending(f => f.LastWriteTimeUtc).ThenByDescending(f => f.Name)
                .Skip(options.RetainPolicyFileCount)
                .Where(f => !waitingUploads.ContainsKey(f.FullName));
            foreach (var file in old)
            {
                try
                {
                    file.Delete();
                }
                catch (IOException)
                {
                }
            }
        }

        private async Task UploadToBucket(string filename)
        {
            var bucket = options.Bucket;
            if (bucket != null && File.Exists(filename))
                await bucket.UploadObjectAsync(filename, Path.GetFileName(filename));
        }

        public void Dispose()
        {
            optionsReloadToken?.Dispose();
            lock (fileLock)
            {
                CloseFile();
            }
            // Rolled files still being handed on get a short while to finish.
            uploads.Wait(TimeSpan.FromSeconds(10));
        }

        // --- the logger handed out per category

        private class Logger : ILogger
        {
            private readonly FileLoggerProvider provider;
            private readonly string category;

            public Logger(FileLoggerProvider provider, string category)
            {
                this.provider = provider;
                this.category = category;
            }

            public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;

            public bool IsEnabled(LogLevel logLevel)
            {
                return logLevel != LogLevel.None && logLevel >= provider.options.LogLevel;
            }

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                if (!IsEnabled(logLevel))
                    return;
                provider.Write(category, logLevel, eventId, formatter(state, exception), exception);
            }
        }
    }
}
