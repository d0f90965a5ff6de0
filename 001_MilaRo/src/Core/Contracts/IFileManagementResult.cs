namespace Milaro.Core.Contracts
{
    /// <summary>
    /// Describes the response of DH client for a file management operation.
    /// </summary>
    public interface IFileManagementResult
    {
        /// <summary>
        /// Status reported after the file operation.
        /// </summary>
        string Status { get; set; }

    }
}
