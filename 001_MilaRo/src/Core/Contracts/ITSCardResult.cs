using System;

namespace Milaro.Core.Contracts
{
    /// <summary>
    /// Describes the response of ReadSyscard Action
    /// </summary>
    public interface ITSCardResult
    {
        /// <summary>
        /// Card fields and the error text are all nullable, so callers must check each.
        /// </summary>
        string? PIN { get; set; }

        string? FiscalCode { get; set; }
        string? ErrorMessage { get; set; }
    }
}
