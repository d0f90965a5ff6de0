/*
 * Visitor side for message DTOs, with one Receive overload for each of the four concrete DTO
 * types.
 */
namespace MilaRo.Core.Communication.Dto;

using MilaRo.Core.Communication.Dto.Forward;

public interface IDhMessageDtoConsumer
{
    void Receive(AckResponseDto dto);
    void Receive(ForwardMessageDto dto);
    void Receive(NackResponseDto dto);
    void Receive(BroadcastMessageDto dto);
}
