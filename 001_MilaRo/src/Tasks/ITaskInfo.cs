/*
 * Exposes a task's read-only id and state plus settable counters, each kept as an item count and a
 * byte size, for total, completed, skipped and in-transfer work. Only TaskId and CurrentState lack
 * setters, so callers can update progress through this interface but not identity or state.
 */
namespace MilaRo.Tasks
{
    public interface ITaskInfo
    {
        string TaskId { get; }

        TASK_STATE CurrentState { get; }

        int ErrorCode
        {
            get;
            set;
        }

        uint TotalCount
        {
            get;
            set;
        }

        long TotalSize
        {
            get;
            set;
        }
        uint CompletedCount 
        { 
            get; 
            set; 
        }

        long CompletedSize
        {
            get;
            set;
        }

        uint SkippedCount
        {
            get;
            set;
        }

        long SkippedSize
        {
            get;
            set;
        }

        uint TransferingCount
        {
            get;
            set;
        }

        long TransferingSize
        {
            get;
            set;
        }
    }
}
