/*
 * Holds a product's vendor and version as an immutable record.
 */
namespace Milaro.Functionalities.Services.Ti.TiConnector.Infrastructure;

public record ProductInformationResponse(string Vendor, string Version);
