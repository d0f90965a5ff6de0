/*
 * Pairs WorkstationIdStella and WorkstationNameStella with the connector-side workstation name and
 * IP address.
 */
namespace Milaro.Functionalities.Services.Ti.TiConnector.Domain;

public record TiConnectorConfigurationWorkstation(string WorkstationIdStella, string WorkstationNameStella, string WorkstationNameConnector, string IpAddress);
