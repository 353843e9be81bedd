/*
 * Binds FileLoggerOptions from the configuration section that the logging framework assigns to
 * FileLoggerProvider.
 */
using Microsoft.Extensions.Logging.Configuration;
using Microsoft.Extensions.Options;

namespace Quamero.Core.FileLogger
{
    internal class FileLoggerOptionsSetup : ConfigureFromConfigurationOptions<FileLoggerOptions>
    {
        public FileLoggerOptionsSetup(ILoggerProviderConfiguration<FileLoggerProvider> providerConfiguration) : base(providerConfiguration.Configuration)
        {

        }
    }
}
