/*
 * Narrows message DTOs to responses by adding an Apply that takes a consumer limited to responses.
 */
namespace MilaRo.Core.Communication.Dto;

public interface IDhResponseDto : IDhMessageDto
{
    void Apply(IDhResponseDtoConsumer consumer);
}
