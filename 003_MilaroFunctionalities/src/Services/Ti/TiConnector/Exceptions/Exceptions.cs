// Namespace of the TI connector exceptions; the ones thrown today live in Milaro.Functionalities.Exceptions.
namespace Milaro.Functionalities.Services.Ti.TiConnector.Exceptions
{
}
