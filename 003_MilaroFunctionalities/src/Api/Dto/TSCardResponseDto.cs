/*
 * Wraps a card-read result. Unlike the sibling response types, Equals uses a type pattern, so
 * subclasses can compare equal and null gives false, and the hash follows the default comparer.
 */
using System;
using System.Collections.Generic;
using Milaro.Core.Contracts;

namespace Milaro.Functionalities.Api.Dto
{
    public class TSCardResponseDto
    {
        public ITSCardResult Result { get; set; }

        public override bool Equals(object obj)
        {
            return obj is TSCardResponseDto dto &&
                    EqualityComparer<ITSCardResult>.Default.Equals(Result, dto.Result);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Result);
        }
    }
}
