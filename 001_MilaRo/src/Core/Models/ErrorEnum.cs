/*
 * Error kinds, numbered 0 through 5 in declared order, from BadTransport to Update.
 */
namespace Milaro.Core.Models;

public enum ErrorEnum
{
    BadTransport,

    BadMessageBody,

    UnhandledType,

    TimedOut,

    BadToken,

    Update
}
