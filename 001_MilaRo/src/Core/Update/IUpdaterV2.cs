/*
 * Three update entry points: an update to V2 from a request DTO, a client update from an
 * UpdateDto, and an automatic client update.
 */
namespace Milaro.Core.Update;

public interface IUpdaterV2
{

    void UpdateToV2(V2UpdateRequestDto requestDto);

    void UpdateMilaRoClient(UpdateDto updateDto);

    void AutoUpdateMilaRoClient();
    
}
