/*
 * Converts a response DTO into a business-layer ack or nack. A new adapter goes to the DTO's
 * Apply, the DTO calls back the matching Receive, and the stored response is returned. This runs
 * eagerly, so exceptions propagate to the caller.
 */
using Milaro.Core.Model;

namespace MilaRo.Core.Communication.Dto;

public class DhResponseDtoAdapter : IDhResponseDtoConsumer
{
    private IDhResponse Response { get; set; }

    public static IDhResponse AdaptToBlResponse(IDhResponseDto responseDto)
    {
        var adapter = new DhResponseDtoAdapter();
        responseDto.Apply(adapter);
        return adapter.Response;
    }

    private DhResponseDtoAdapter()
    {
    }

    public void Receive(AckResponseDto responseDto) =>
        Response = new AckResponse(responseDto.TransportId);

    public void Receive(NackResponseDto responseDto) =>
        Response = new NackResponse(responseDto.TransportId) { Error = responseDto.Error };
}
