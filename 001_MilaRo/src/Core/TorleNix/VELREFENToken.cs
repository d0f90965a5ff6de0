/*
 * Access token together with its decoded claims and a lifetime in seconds. From yields an Error on
 * the Left when the claims cannot be decoded.
 */
using System;
using Milaro.Core.Models;
using LanguageExt;

namespace Milaro.Core.TorleNix
{
    public class VELREFENToken
    {
        private readonly DateTime _expirationDate;

        public static Either<Error, VELREFENToken> From(string tokenValue, int expiresIn)
        {
            return VELREFENTokenData.From(tokenValue).Map(data => new VELREFENToken(tokenValue, expiresIn, data));
        }

        public VELREFENToken(string value, int expiresIn, VELREFENTokenData data)
        {
            Value = value;
            // The lifetime counts from construction: with expiresIn 3600, a token built at 10:00
            // UTC reports IsExpired true just after 11:00.
            _expirationDate = DateTime.UtcNow.Add(TimeSpan.FromSeconds(expiresIn));
            Data = data;
        }

        public VELREFENTokenData Data { get; }
        public String Value { get; }

        public bool IsExpired => DateTime.UtcNow > _expirationDate;
    }
}
