/*
 * Sends a negative acknowledgement asynchronously, carrying only an error message string.
 */
using System.Threading.Tasks;
using Milaro.Core.Models;

namespace MilaRo.Core.Communication;

public interface IDhNackSender
{
    Task Send(string errorMessage);
}
