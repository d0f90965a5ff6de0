/*
 * Response visitor with Receive overloads for the ack and nack response DTOs only.
 */
namespace MilaRo.Core.Communication.Dto;

public interface IDhResponseDtoConsumer
{
    void Receive(AckResponseDto responseDto);
    void Receive(NackResponseDto responseDto);
}
