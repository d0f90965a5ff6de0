/*
 * Device states; Unset is the default value because it is the first member.
 */
namespace Milaro.EReg.Services;

public enum EregStatusEnum
{
    Unset,
    Idle,
    Busy,
    Closed,
    Error,
    Unknown
}
