/*
 * Shared HRESULT constants: S_OK and S_FALSE are success codes, and each E_ code has its high bit
 * set, so it is negative as an int.
 */
namespace MilaRo
{
    public class ErrorCodes
    {
        public const int    S_OK =           0;
        public const int    S_FALSE =        1;
        /// <summary>
        /// The hex value exceeds int.MaxValue, so unchecked reinterprets its bits as a negative
        /// int.
        /// </summary>
        public const int    E_ABORT =        unchecked((int)0x80004004);
        public const int    E_ACCESSDENIED = unchecked((int)0x80070005);
        public const int    E_FAIL =         unchecked((int)0x80004005);
        public const int    E_UNEXPECTED =   unchecked((int)0x8000FFFF);
        public const int    E_NOTIMPL =      unchecked((int)0x80004001);
        public const int    E_OUTOFMEMORY =  unchecked((int)0x8007000E);
        public const int    E_INVALIDARG =   unchecked((int)0x80070057);

    }
}
