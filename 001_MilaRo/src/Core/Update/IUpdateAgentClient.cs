/*
 * Hands an AgentUpdateCommand to an update agent for execution; the call returns nothing.
 */
namespace Milaro.Core.Update;

public interface IUpdateAgentClient
{
    void ExecuteUpdate(AgentUpdateCommand command);
}
