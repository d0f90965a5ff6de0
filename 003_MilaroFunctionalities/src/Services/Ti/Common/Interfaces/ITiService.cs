/*
 * Single access point that exposes six read-only TI sub-services, so consumers take one dependency
 * and reach connector, e-prescription, billing, communication, crypto and Telematik operations
 * through its properties.
 */
using Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

namespace Milaro.Functionalities.Services.Ti.Common.Interfaces;

public interface ITiService
{
    ITiConnectorService TiConnectorService { get; }

    IEPrescriptionService EPrescriptionService { get; }

    IBillingService BillingService { get; }

    ICommunicationService CommunicationService { get; }

    ICryptoService CryptoService { get; }

    ITelematikService TelematikService { get; }
}
