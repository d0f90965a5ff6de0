/*
 * Visitor-style contract in which a message DTO hands itself to a consumer through Apply.
 */
namespace MilaRo.Core.Communication.Dto;

public interface IDhMessageDto
{
    void Apply(IDhMessageDtoConsumer consumer);
}
