// Stand-in for the outside TI adapter library GematikAdapter (not the real library): runs the
// workflow that belongs to a request type.
namespace GematikAdapter.EPrescription.Workflows;

public interface IWorkflowFactory
{
    Task<TResult> ExecuteAsync<TResult, TRequest>(TRequest request);
}
