using Milaro.Core.Update;

namespace Milaro.Functionalities.Contracts;

public interface IDhcUpdater
{
    //Updates the Milaro Client
    void UpdateMilaRoClient(UpdateDto updateDto);

    /// <summary>
    /// Parameterless counterpart of UpdateMilaRoClient; the caller passes no UpdateDto.
    /// </summary>
    void AutoUpdateMilaRoClient();
}
