/*
 * Builds the function descriptor that marks a Wingesfar export as a success. Its domain and name
 * come from WingesfarConstants.
 */
using Milaro.Core.Helpers;
using MilaRo.Core.Communication.Dto.Forward;

namespace Milaro.Functionalities.Services.Wingesfar;

public static class WingesfarHelper
{
    public const string ExportFunctionName = "wingesfar.onSuccess.export";

    public static DhFunctionDto ExportFunction()
    {
        return new DhFunctionDto { Domain = WingesfarConstants.FunctionDomain, Name = WingesfarConstants.ExportFunction, Type = DhFunctionDto.Success };
    }
}
