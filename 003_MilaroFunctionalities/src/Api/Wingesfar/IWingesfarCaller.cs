/*
 * Sends a WingesfarDto in a single call that returns nothing.
 */
using Milaro.Functionalities.Api.Dto;

namespace Milaro.Functionalities.Api.Wingesfar
{
    public interface IWingesfarCaller
    {
        void CallWingesfar(WingesfarDto wingesfarDto);
    }
}
