/*
 * Stands in for the TI service bundle without any services: none of its get-only properties is
 * ever assigned, so every one of them returns null.
 */
using Milaro.Functionalities.Services.Ti.Common.Interfaces;
using Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

namespace Milaro.Functionalities.Services.Ti.Common.Services;

public class TiDummyService : ITiService
{
    public ITiConnectorService TiConnectorService { get; }
    public IEPrescriptionService EPrescriptionService { get; }
    public IBillingService BillingService { get; }
    public ICommunicationService CommunicationService { get; }
    public ICryptoService CryptoService { get; }
    public ITelematikService TelematikService { get; }
}
