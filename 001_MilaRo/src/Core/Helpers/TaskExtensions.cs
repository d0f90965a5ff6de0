/*
 * Races a task against Task.Delay to detect whether it finished within a millisecond limit, and
 * can throw TimeoutException when it did not. The raced task is not cancelled and keeps running
 * after a timeout.
 */
using System;
using System.Threading.Tasks;

namespace Milaro.Core.Helpers
{
    public static class TaskExtensions
    {
        public static Task<Task> Timeout(this Task task, int timeout)
        {
            return Task.WhenAny(task, Task.Delay(timeout));
        }
        
        public static async Task<bool> TimedOut(this Task task, int timeout)
        {
            return await task.Timeout(timeout) != task;
        }
        
        public static async Task TimeoutThrows(this Task task, int timeout)
        {
            
            if (await task.TimedOut(timeout))
            {
                throw new TimeoutException($"timeout of {timeout} ms has expired");
            }
        }
    }
}
