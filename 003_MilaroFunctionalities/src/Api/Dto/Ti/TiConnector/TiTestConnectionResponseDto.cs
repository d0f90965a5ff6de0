/*
 * Carries only whether the connection test succeeded.
 */
namespace Milaro.Functionalities.Api.Dto.Ti.TiConnector;

public class TiTestConnectionResponseDto
{
    public bool Success { get; set; }
}
