/*
 * Reads a card without arguments; Describe supplies the route description.
 */
using Milaro.Core.Model;
using Milaro.Functionalities.Api.Dto;

namespace Milaro.Functionalities.Api.Operations;

public interface ITSCardReader
{
    public IRouteDescription Describe(SimpleRouteDescription description);

    public TSCardResponseDto ReadCard();
}
