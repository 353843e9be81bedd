/*
 * Registers the file logger provider with a logging builder, along with binding its options from
 * the logging configuration and reloading those options when that configuration changes.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Configuration;
using Microsoft.Extensions.Options;
using System;

namespace Quamero.Core.FileLogger
{
    public static class FileLoggerExtensions
    {
        public static ILoggingBuilder AddFileLogger(this ILoggingBuilder builder)
        {
            // Registers ILoggerProviderConfiguration, which FileLoggerOptionsSetup needs in order
            // to reach the provider's configuration section.
            builder.AddConfiguration();
            // TryAddEnumerable skips a registration that already exists, so calling AddFileLogger
            // more than once still yields a single provider.
            builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<ILoggerProvider, FileLoggerProvider>());
            builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<IConfigureOptions<FileLoggerOptions>, FileLoggerOptionsSetup>());
            builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<IOptionsChangeTokenSource<FileLoggerOptions>, LoggerProviderOptionsChangeTokenSource<FileLoggerOptions, FileLoggerProvider>>());
            return builder;
        }

        public static ILoggingBuilder AddFileLogger(this ILoggingBuilder builder, Action<FileLoggerOptions> configure)
        {
            if (configure == null)
            {
                throw new ArgumentNullException(nameof(configure));
            }
            builder.AddFileLogger();
            // Registered after the configuration binding, so the configure action runs later and
            // its values override those read from configuration.
            builder.Services.Configure(configure);
            return builder;
        }
    }
}
