/*
 * Reads a card through a WGClient and returns a response whose result holds either the PIN and
 * fiscal code or an error message. ReadCard retries the read up to three times and reuses one
 * result object across attempts. TryReadCard parses each reply, and WGLeggiTessera is the single
 * point that calls the client. Describe separately reports the configured device id as the route's
 * only device name.
 */
using Milaro.Core.Model;
using Milaro.Core.Models;
using Milaro.Functionalities.Api.Dto;
using Milaro.Functionalities.Models;
using Microsoft.Extensions.Logging;
using WGWebcare.WGClient;

namespace Milaro.Functionalities.Api.Operations
{
    public class TsCardReader : ITSCardReader
    {
        private readonly ILogger<TsCardReader> _logger;
        private readonly MilaRoClientConfig _configuration;
        private readonly WGClient _wgClient;

        public TsCardReader(ILogger<TsCardReader> logger, MilaRoClientConfig config)
        { 
            _logger = logger;
            _configuration = config;
            // The client is created once per reader with the relative path ".\" and an empty
            // second argument, and every read goes through it.
            _wgClient = new WGClient("." + @"\", "");
        }

        public IRouteDescription Describe(SimpleRouteDescription description)
        {
            _logger.LogInformation($"received a request to to describe {description.Key}");
            var ids = new List<DeviceName>
            {
                new DeviceName(_configuration.AuthenticationConfiguration.DeviceId)
            };
            // The list always holds exactly one name, taken from the authentication configuration.
            return new DeviceNamesRouteDescription(description, ids);
        }

        public TSCardResponseDto ReadCard()
        {
            _logger.LogInformation("TS_CARD_READER-Received request to read TS Card");
            var result = new TSCardResult();

            try
            {
                const int maxRetries = 3;
                // Three attempts at most, each followed by a 200 ms pause when it fails, including
                // the last one, so a total failure waits about 600 ms beyond the read time.
                for (int i = 0; i < maxRetries; i++)
                {
                    // The non-empty fiscal code check repeats what TryReadCard already returns, so
                    // an attempt counts as a success only with a fiscal code.
                    if (TryReadCard(result) && !String.IsNullOrEmpty(result.FiscalCode))
                    {
                        _logger.LogInformation("TS_CARD_READER-Finish reading TS card");
                        return new TSCardResponseDto{Result = result};
                    }

                    // Pausa opzionale tra i tentativi
                    System.Threading.Thread.Sleep(200);
                }

                // This overwrites any message from the last failed read, so the caller sees only
                // the retry count.
                result.ErrorMessage = $"Failed to read FiscalCode after {maxRetries} retries.";
                _logger.LogWarning("TS_CARD_READER-Finish reading TS card with errors");
            }
            catch (Exception e)
            {
                _logger.LogError("TS_CARD_READER-Exception on reading CARD " + e.Message);
                // Any exception stops the retries immediately and replaces the message with a
                // generic one.
                result.ErrorMessage = "Exception on reading CARD";
            }

            return new TSCardResponseDto { Result = result };
        }

        private bool TryReadCard(TSCardResult result)
        {
            // Because the result object is shared, a failed attempt changes only ErrorMessage, and
            // PIN and fiscal code from an earlier attempt remain.
            var bOk = WGLeggiTessera(out string outMsg);
            if (bOk)
            {
                string[] items = outMsg.Split(";");
                // The reply is split on semicolons, and fields 1 and 2 are taken. For "x;y;z" the
                // PIN is "y" and the fiscal code "z"; a reply with fewer fields leaves them null.
                result.PIN = items.ElementAtOrDefault(1);
                result.FiscalCode = items.ElementAtOrDefault(2);
                result.ErrorMessage = null;
            }
            else
            {
                result.ErrorMessage = outMsg;
            }

            // A successful read with an empty or missing third field still counts as a failure,
            // which makes ReadCard retry.
            return bOk && String.IsNullOrEmpty(result.FiscalCode) == false;
        }

        /// <summary>
        /// Being virtual, this single call to the client can be replaced in a subclass without
        /// touching the retry and parsing logic.
        /// </summary>
        public virtual bool WGLeggiTessera(out string outMsg)
        {
            return _wgClient.LeggiTessera(out outMsg);
        }
    }
}
