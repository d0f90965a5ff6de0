/*
 * Mutable result with value equality over PIN, FiscalCode and ErrorMessage, compared as ordinal
 * strings.
 */
using System;
using Milaro.Core.Contracts;

namespace Milaro.Core.Model
{
    public class TSCardResult : ITSCardResult
    {
        public string PIN { get; set; }
        public string FiscalCode { get; set; }
        public string ErrorMessage { get; set; }

       public override bool Equals(object obj)
       {
           return obj is TSCardResult result &&
                  PIN == result.PIN &&
                  FiscalCode == result.FiscalCode &&
                  ErrorMessage == result.ErrorMessage;
       }
       
       public override int GetHashCode()
       {
           // HashCode.Combine is seeded per process, so these hashes differ between runs and
           // should not be stored.
           return HashCode.Combine(PIN, FiscalCode, ErrorMessage);
       }
    }
}
