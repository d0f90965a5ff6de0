/*
 * Retrieves the overall TI status and triggers verification of the SMC-B PIN.
 */
using System.Threading.Tasks;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Interfaces
{
    public interface IStatusService
    {
        public Task<TiStatus> GetTiStatusAsync();
        public Task VerifySmcbPinAsync();
    }
}
