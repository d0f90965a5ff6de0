/*
 * Builds one log line for a subscription response by letting the response call back a Receive
 * method, which appends an ACK or NACK description to the prefix. Log creates a fresh instance for
 * each response, so text never carries over between calls.
 */
using Microsoft.Extensions.Logging;
using Milaro.Core.Model;

namespace Milaro.Functionalities.Services
{
    public class SubscriptionResponseLogger : IDhResponseConsumer
    {
        private readonly IDhResponse _response;
        private string _message;

        SubscriptionResponseLogger(string messagePrefix, IDhResponse response)
        {
            _response = response;
            _message = messagePrefix;
        }

        string ResponseToString()
        {
            // Apply calls back into this consumer, and the Receive overloads append to _message,
            // so it is read only after Apply returns.
            _response.Apply(this);
            return _message;
        }

        public static void Log(string messagePrefix, IDhResponse response, ILogger<MilaroClientService> log)
        {
            var responseLogger = new SubscriptionResponseLogger(messagePrefix, response);
            log.LogInformation(responseLogger.ResponseToString());
        }

        public void Receive(NackResponse response) => _message += $" NACK with transport id {response.TransportId}. Reason: {response.Error.Description}";

        public void Receive(AckResponse response) => _message += $" ACK with transport id {response.TransportId}";
    }
}
