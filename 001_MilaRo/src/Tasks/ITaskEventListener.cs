/*
 * Listener called with the ITaskInfo whose task information changed.
 */
namespace MilaRo.Tasks
{
    public interface ITaskEventListener
    {
        void OnTaskInfoChanged(ITaskInfo info);
    }
}
