/*
 * Callback receiving the ITaskInfo of a task whose information changed.
 */
namespace MilaRo.Tasks
{
    public delegate void TaskInfoChangedHandler(ITaskInfo currentInfo);
}
