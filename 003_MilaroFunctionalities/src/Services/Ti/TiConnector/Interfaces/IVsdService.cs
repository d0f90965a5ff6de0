/*
 * Reads VSD from the connector, sends a read result to the backend and supplies verification proof
 * data as a pair of data and signature strings.
 */
using System.Threading.Tasks;
using TiConnector.Communication.Vsds.VSDService;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

public interface IVsdService
{
    public Task<ReadVSDResponse> ReadVsdAsync();

    public Task SendVSDInformationToBEAsync(ReadVSDResponse readVsdResponseDto);

    public Task<(string Data, string Signature)> GetVerificationProofData();
}
