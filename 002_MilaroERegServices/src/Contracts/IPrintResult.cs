/*
 * Marker for a print outcome; PrintResult carries the receipt's numbers.
 */
namespace Milaro.EReg.Contracts;

public interface IPrintResult
{
}
