/*
 * Task states numbered 0 to 7, with WAITING first and CANCELLED last.
 */
namespace MilaRo.Tasks
{
    public enum TASK_STATE
    {
        WAITING = 0,
        RESOLVING = 1,
        RESOLVED = 2,
        EXECUTING = 3,
        ERROR = 4,
        COMPLETED = 5,
        CANCELLING = 6,
        CANCELLED = 7
    }
}
