/*
 * Exceptions for token handling. The communication exception keeps the REST response in a private
 * field, while the bad-token exception carries only its message and not the token argument.
 */
using System;
using Milaro.Core.Models;
using LanguageExt;

namespace Milaro.Core.TorleNix
{
    public class VELREFENCommunicationException : Exception
    {
        private readonly RestSharp.IRestResponse _response;

        public VELREFENCommunicationException(string message, RestSharp.IRestResponse response) : base(message)
        {
            _response = response;
        }
    }

    public class VELREFENBadTokenException : Exception
    {
        public VELREFENBadTokenException(string message, string token) : base(message)
        {
        }
    }
}
