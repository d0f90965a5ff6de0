/*
 * Declares a request type with no properties, so it carries no data.
 */
namespace Milaro.Functionalities.Api.Dto
{
    public class TSCardDto
    {
    }
}
