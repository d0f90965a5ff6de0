/*
 * Top-level TI connector contract: it handles incoming connector event data, fetches the TI status
 * and sends it on, tests connections and workstation mappings, verifies, unblocks and changes card
 * PINs, lists TI devices and reads VSD to send to the backend. Most methods take API DTOs and
 * return response DTOs. A second interface returns domain device records instead.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Milaro.Core.Model;
using Milaro.Functionalities.Api.Dto.Ti.EPrescription.Billing;
using Milaro.Functionalities.Api.Dto.Ti.TiConnector;
using Milaro.Functionalities.Api.Dto.Ti.TiDevicesInformation;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Interfaces
{
    public interface ITiConnectorService
    {
        /// <summary>
        /// Takes a simple route description and returns an IRouteDescription.
        /// </summary>
        public IRouteDescription Describe(SimpleRouteDescription description);

        //Event message distinguish
        public Task HandleConnectorEventAsync(string eventData);

        //Status
        public Task GetAndSendTiStatusAsync();

        /// <summary>
        /// Returns the status as a DTO, while GetAndSendTiStatusAsync returns no value.
        /// </summary>
        public Task<TiStatusDto> GetTiStatusAsync();

        public Task<TiTestConnectionResponseDto> TestConnectionAsync(TiTestConnectionDto config);

        public Task<TiVerifyPinResponseDto> VerifyPinAsync(TiVerifyPinDto verifyPin);

        public Task<TiDevicesInformationResponseDto> GetTiDevicesInformationAsync();

        public Task<TiCardPinUnBlockResponseDto> UnBlockCardPinAsync(
	        TiCardPinUnBlockDto unBlockPinDto);

        public Task<TiChangeCardPinResponseDto> ChangeCardPinAsync(
	        TiChangeCardPinDto changeCardPinDto);
        
        //VSD
        public Task ReadVsdAndSendToBEAsync();
        
        //Workstation
        public Task<TiTestWorkstationResponseDto> TestAndSendWorkstationMappingAsync(TiTestWorkstationDto workstation);
    }

    /// <summary>
    /// Returns domain TiDeviceInformation records, while
    /// ITiConnectorService.GetTiDevicesInformationAsync returns an API response DTO.
    /// </summary>
    public interface ITiDeviceInformationService
    {
	    public Task<IList<TiDeviceInformation>> GetTiDevicesInformationAsync();
    }
}
