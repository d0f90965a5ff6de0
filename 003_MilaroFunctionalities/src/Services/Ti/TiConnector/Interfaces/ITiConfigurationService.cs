/*
 * Tests a given TI configuration and reports the outcome as a boolean.
 */
using System.Threading.Tasks;
using Milaro.Functionalities.Services.Ti.TiConnector.Domain;

namespace Milaro.Functionalities.Services.Ti.TiConnector.Interfaces;

public interface ITiConfigurationService
{
	public Task<bool> TestConfiguration(TiConfiguration configuration);
}
