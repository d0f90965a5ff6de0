/*
 * Judges server readiness by scanning a log file for an expected text. Wait and WaitStatus both
 * re-read the file on every call, and the status is either up and ready together or neither.
 */
using System;
using System.IO;

namespace Milaro.Functionalities.Ereg
{
    public class LogFileWaitStrategy : IEregServerWaitStrategy
    {
        private readonly string _logFilename;
        private readonly string _waitValue;

        public LogFileWaitStrategy(string logFilename, string waitValue)
        {
            _logFilename = logFilename;
            _waitValue = waitValue;
        }    

        public bool Wait()
        {
            return !File.Exists(_logFilename) || !LogContains(_logFilename, _waitValue);
        }

        public WaitStatus WaitStatus()
        {
            if (!Wait())
            {
                return new WaitStatus(_logFilename + " exists and contains \"" + _waitValue + "\"",true, true);
            }

            return new WaitStatus(_logFilename + " does not exist or does not yet contain \"" + _waitValue + "\"", false, false);
        }

        /// <summary>
        /// Reads a throwaway .copy of the log rather than the log itself. It deletes any stale copy
        /// first and deletes the new one in finally, even when reading throws. Exceptions from the
        /// copy or the read reach the caller.
        /// </summary>
        public bool LogContains(string logFilename, string value)
        {
            var newLogFile = logFilename + ".copy";
            try
            {
                if (File.Exists(newLogFile))
                {
                    File.Delete(newLogFile);
                }
                File.Copy(logFilename, newLogFile);
                var fileContent = File.ReadAllText(newLogFile);
                return fileContent.Contains(value);
            }
            finally
            {
                if (File.Exists(newLogFile))
                {
                    File.Delete(newLogFile);
                }
            }
        }
    }
}
