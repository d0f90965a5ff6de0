/*
 * Immutable pair of the exception raised while reading configuration and a message describing the
 * failure.
 */
using System;

namespace Milaro.Core.Model
{
    public class ReadingConfigurationError
    {
        public ReadingConfigurationError(Exception exception, string message)
        {
            Exception = exception;
            Message = message;
        }

        public Exception Exception { get; }

        public string Message { get; }
    }
}
