/*
 * Bundles the six TI-related services behind one ITiService object, so callers can reach the
 * connector, e-prescription, billing, communication, crypto and telematik services through a
 * single injected dependency. The constructor fills every property, and none of these properties
 * has any logic of its own. Because the properties are init-only, an object initializer that
 * follows the constructor call can still replace any of them, but nothing can change them after
 * that.
 */
using Milaro.Functionalities.Services.Ti.Common.Interfaces;
using Milaro.Functionalities.Services.Ti.EPrescription.Interfaces;
using Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

namespace Milaro.Functionalities.Services.Ti.Common.Services;

public class TiService : ITiService
{
    public ITiConnectorService TiConnectorService { get; init; }
    public IEPrescriptionService EPrescriptionService { get; init; }
    public IBillingService BillingService { get; init; }
    public ICommunicationService CommunicationService { get; init; }
    public ICryptoService CryptoService { get; init; }
    public ITelematikService TelematikService { get; init; }

    public TiService(ITiConnectorService tiConnectorService, IEPrescriptionService ePrescriptionService, IBillingService billingService, ICommunicationService communicationService, ICryptoService cryptoService, ITelematikService telematikService)
    {
        TiConnectorService = tiConnectorService;
        EPrescriptionService = ePrescriptionService;
        BillingService = billingService;
        CommunicationService = communicationService;
        CryptoService = cryptoService;
        TelematikService = telematikService;
    }
}
