/*
 * A Serilog sink that batches log events and posts them to a backend log endpoint. Emit turns each
 * event into a LogDataDto and adds it to a shared list, sending at once when the list reaches the
 * configured batch size. A repeating timer also sends whatever is pending at the configured
 * interval. A send first checks the SendLogs flag, then gets a token and posts an authorized
 * request whose body AddLogDataToTheRequest fills. Failures go to the static Serilog logger, and a
 * thread-static flag keeps those reports out of this sink.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using LanguageExt;
using LanguageExt.ClassInstances;
using RestSharp;
using Serilog.Core;
using Serilog.Events;
using MilaRo.Core.Communication;
using Milaro.Core.TorleNix;
using Milaro.Core.TorleNix.Dto;
using Milaro.Functionalities.Models;
using static LanguageExt.Prelude;


namespace Milaro.Functionalities.Services
{
    public partial class VELREFENSink : ILogEventSink
    {
        private readonly MilaRoClientConfig _startupConfiguration;
        private readonly ITokenManager _tokenManager;
        private const string SourceName = "milaro-client";

        /// <summary>
        /// Static, so the value set by the most recently constructed sink wins; SetInterval reads
        /// it once to build the timer.
        /// </summary>
        private static int _g3BackendLogTimeThresholdInMinutes = 30;
        /// <summary>
        /// Static, so constructing another sink replaces this reference with a new timer.
        /// </summary>
        private static System.Timers.Timer _aTimer;
        private string _deviceId;
        /// <summary>
        /// These defaults are overwritten from G3BackendLogConfig in InitParameter, so they hold
        /// only until the constructor body runs.
        /// </summary>
        private int _g3BackendLogArraySize = 10;
        private string _g3BackendLogUrl = "http://localhost:8080/api/log";
        /// <summary>
        /// Milliseconds, handed to RestClient.Timeout for each send.
        /// </summary>
        private int _g3BackendLogTimeout = 30000;

        /// <summary>
        /// Shared by Emit and the timer callback, which can run on a thread-pool thread; adding and
        /// taking entries lock on the list.
        /// </summary>
        private readonly List<LogDataDto> _listLogData = new List<LogDataDto>();

        /// <summary>
        /// Set while this thread is inside the sink: the sink's own warnings and errors come back
        /// through the static logger, which holds this sink, and are left to the other outputs.
        /// </summary>
        [ThreadStatic]
        private static bool _inSink;

        public VELREFENSink(ITokenManager tokenManager, MilaRoClientConfig milaroStartupConfiguration)
        {
            _tokenManager = tokenManager;
            _startupConfiguration = milaroStartupConfiguration;
            // InitParameter also starts the timer, so scheduled sends begin as soon as the sink is
            // constructed.
            InitParameter();
        }

        private void InitParameter()
        {
            _deviceId = _startupConfiguration.AuthenticationConfiguration.DeviceId;
            _g3BackendLogUrl = _startupConfiguration.G3BackendLogConfig.G3BackendLogApiUrl;
            _g3BackendLogArraySize = _startupConfiguration.G3BackendLogConfig.G3BackendLogArraySize;
            _g3BackendLogTimeThresholdInMinutes =
                _startupConfiguration.G3BackendLogConfig.G3BackendLogTimeThresholdInMinutes;
            _g3BackendLogTimeout = _startupConfiguration.G3BackendLogConfig.G3BackendLogTimeout;
            // Must come after the threshold is read, because the timer period is computed from it.
            SetInterval();
        }

        public void Emit(LogEvent logEvent)
        {
            if (_inSink) return;
            _inSink = true;
            try
            {
                var baseLogMessage = CreateBaseLogMessage(logEvent);
                lock (_listLogData) _listLogData.Add(baseLogMessage);
                // With a batch size of 10, the tenth event sends on the logging thread itself, so
                // the caller waits for the HTTP call to finish.
                if (_listLogData.Count >= _g3BackendLogArraySize) GetTokenAndSendLogToBackend();
            }
            catch (Exception e)
            {
                // The guard is still set here, so this error reaches the other outputs and is not
                // queued again by this sink.
                Serilog.Log.Error("Error on sending logs data on G3Backend!!!", e);
            }
            finally
            {
                _inSink = false;
            }
        }

        private LogDataDto CreateBaseLogMessage(LogEvent logEvent)
        {
            return new LogDataDto
            {
                sourceName = SourceName,
                level = GetLogLevel(logEvent.Level.ToString()),
                fileName = GetFileName(logEvent),
                message = "[deviceId:" + _deviceId + "]-" + logEvent.MessageTemplate.Text,
                timestamp = logEvent.Timestamp.ToString("yyyy-MM-dd HH:mm")
            };
        }

        private static string GetFileName(LogEvent logEvent)
        {
            var application = logEvent.Properties.GetValueOrDefault("Application")?.ToString();
            // SourceContext is preferred over Application; if neither property exists the file
            // name is null.
            return logEvent.Properties.GetValueOrDefault("SourceContext")?.ToString() ?? application;
        }

        private static string GetLogLevel(string level)
        {
            // Serilog's Verbose becomes TRACE, and any unrecognized name falls back to INFO.
            return level switch
            {
                "Information" => "INFO",
                "Debug" => "DEBUG",
                "Verbose" => "TRACE",
                "Warning" => "WARN",
                "Error" => "ERROR",
                "Fatal" => "FATAL",
                _ => "INFO"
            };
        }

        private void SetInterval()
        {
            // A 30-minute threshold gives a period of 1,800,000 ms.
            _aTimer = new System.Timers.Timer(TimeSpan
                .FromMinutes(_g3BackendLogTimeThresholdInMinutes)
                .TotalMilliseconds);
            _aTimer.Elapsed += OnTimedEvent;
            _aTimer.AutoReset = true;
            _aTimer.Enabled = true;
        }

        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // The callback runs on a thread-pool thread, so the guard is set here too, keeping
            // logs written during the send out of this sink.
            _inSink = true;
            try
            {
                // No request is made when nothing is pending.
                if (_listLogData.Count > 0) GetTokenAndSendLogToBackend();
            }
            finally
            {
                _inSink = false;
            }
        }

        private void GetTokenAndSendLogToBackend()
        {
            // When sending is disabled, it returns before any token is requested.
            if (!_startupConfiguration.G3BackendLogConfig.SendLogs) return;

            // With a token the batch is sent; without one only a warning is logged, and the
            // returned options are discarded.
            _tokenManager.GetToken().Some<Option<VELREFENToken>>(tok =>
            {
                SendToG3Backend(tok.Value);
                return tok;
            }).None(() =>
            {
                Serilog.Log.Warning(
                    "The token should not be empty!!..Check the url of the G3pbackend in DHC configuration");
                return None;
            });
        }

        protected void SendToG3Backend(string token)
        {
            CreateRequest(_g3BackendLogUrl, token).Some<Option<RestRequest>>(request =>
            {
                // A new client is created for each send, and Execute blocks until the response
                // arrives or the timeout elapses.
                IRestResponse response = new RestClient
                {
                    Timeout = _g3BackendLogTimeout
                }.Execute(request);

                var responseStatus = response.ResponseStatus;
                var responseCode = response.StatusCode;

                // Only a completed call answered with 201 Created counts as success; any other
                // code, including 200, is logged as an error.
                if (responseStatus != ResponseStatus.Completed ||
                    responseCode != System.Net.HttpStatusCode.Created)
                    Serilog.Log.Error(
                        $"****** ERROR ****** on sending log data to G3Backend!! Response status: {responseStatus} with code: {responseCode}");
                else
                    Serilog.Log.Debug("Log sent to " + _g3BackendLogUrl);

                return request;
            }).None(() => None);
        }

        private Option<RestRequest> CreateRequest(string url, string token)
        {
            // AddLogDataToTheRequest fills the body and decides whether a request is returned at
            // all; on None nothing is sent.
            RestRequest request = new(url, Method.POST);
            request.AddHeader("Authorization", "Bearer " + token);
            return AddLogDataToTheRequest(request);
        }
    }
}
