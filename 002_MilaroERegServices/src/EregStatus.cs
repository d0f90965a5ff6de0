/*
 * Turns a raw status code string reported for a named device into an immutable status value, or
 * hands back the unrecognised code as an error. Callers create instances only through Of, then
 * read EregIsReady and EregIsBusy, which reduce the six known states to two flags, and ToString
 * gives a readable line naming the device.
 */
using LanguageExt;

namespace Milaro.EReg.Services
{
    //Class representing eReg status. Wraps around what is given per eReg specification
    public record EregStatus : IEregStatus
    {
        private readonly string _deviceName;
        private readonly EregStatusEnum _value;
        /// <summary>
        /// Private so that every instance comes from Of, which has already matched the code to a
        /// known state.
        /// </summary>
        private EregStatus(string deviceName, EregStatusEnum value)
        {
            _deviceName = deviceName;
            _value = value;
        }
        public bool EregIsReady
        {
            get
            {
                // Only Idle counts as ready; Unset, Closed, Error and Unknown all read as not
                // ready.
                return _value switch
                {
                    EregStatusEnum.Unset => false,
                    EregStatusEnum.Idle => true,
                    EregStatusEnum.Busy => false,
                    EregStatusEnum.Closed => false,
                    EregStatusEnum.Error => false,
                    EregStatusEnum.Unknown => false,
                    _ => false,
                };
            }
        }
        public bool EregIsBusy
        {
            get
            {
                // Only Busy reports busy, so a Closed or Error device is neither ready nor busy.
                return _value switch
                {
                    EregStatusEnum.Unset => false,
                    EregStatusEnum.Idle => false,
                    EregStatusEnum.Busy => true,
                    EregStatusEnum.Closed => false,
                    EregStatusEnum.Error => false,
                    EregStatusEnum.Unknown => false,
                    _ => false,
                };
            }
        }
        /// <summary>
        /// Matching is exact string comparison: "0" gives Idle, but " 0" or "00" falls to the last
        /// arm, which returns the input string itself as the Left error.
        /// </summary>
        public static Either<string, IEregStatus> Of(string deviceName, string status)
        {
            return status switch
            {
                "-1" => new EregStatus(deviceName, EregStatusEnum.Unset),
                "0" => new EregStatus(deviceName, EregStatusEnum.Idle),
                "1" => new EregStatus(deviceName, EregStatusEnum.Busy),
                "2" => new EregStatus(deviceName, EregStatusEnum.Closed),
                "3" => new EregStatus(deviceName, EregStatusEnum.Error),
                "10" => new EregStatus(deviceName, EregStatusEnum.Unknown),
                _ => status,
            };
        }
        public override string ToString()
        {
            // For example, device "A" with code "1" gives "Printer A is Busy".
            return $"Printer {_deviceName} is {_value.ToString()}";
        }
    }
}
