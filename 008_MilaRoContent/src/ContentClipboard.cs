/*
 * The local implementation of IContentClipboard that ClipboardServer calls. Paste builds a
 * ClipboardTask, makes sure the category folder exists, and registers the task with the
 * TaskManager. It then resolves the task on the calling thread so the totals can be returned.
 * Execution starts only if resolving leaves the task RESOLVED. Cancel and GetTaskInfo look tasks
 * up in the same manager by id, and every task's change events are passed on through
 * TaskInfoChanged.
 */
using System;
using System.IO;
using MilaRo.Tasks;
using MilaRo.Common.Diagnostics;
using MilaRo.Common;

namespace MilaRo.Content
{
    public class ContentClipboard : Content.IContentClipboard
    {
        private const String TAG = "ContentClipboard";

        /// <summary>
        /// One manager per instance holds every task pasted through it; Cancel and GetTaskInfo see
        /// only those tasks.
        /// </summary>
        private TaskManager _tm;

        public ContentClipboard()
        {
            _tm = new TaskManager();
        }

        public bool Paste(String taskId, String sourceDeviceId, 
            ContentCategory category, ContentObject[] containers, PasteItem[] items, String token, 
            out long totalItems, out long totalSize, out int errorCode)
        {
            errorCode = 0;
            totalItems = 0;
            totalSize = 0;



            ClipboardTask task = new ClipboardTask(taskId, sourceDeviceId, category, containers, items, token);

            // If the folder cannot be created, the call returns FORBIDDEN before the task is
            // added, so GetTaskInfo will not find this task id.
            if (!Directory.Exists(task.GetTargetPath()))
            {
                try
                {
                    Directory.CreateDirectory(task.GetTargetPath());
                }
                catch (Exception exp)
                {
                    Logger.W(TAG, "CreateDirectory Failed: TargetPath = " + task.GetTargetPath() + ", Exception = " + exp.ToString());
                    errorCode = JsonResult.FORBIDDEN;
                    task.TaskInfo.ChangeState(TASK_STATE.ERROR, errorCode);
                    return false;
                }
            }

            try
            {
                // Subscribed before AddTask and Resolve so that changes made while resolving are
                // already passed on.
                task.TaskInfo.TaskInfoChangedEvent += new TaskInfoChangedHandler(TaskInfo_TaskInfoChangedEvent);
                this._tm.AddTask(task);
                task.Resolve();
                // The totals are read right after resolving and are reported even when the state
                // check below fails.
                totalItems = task.TaskInfo.TotalCount;
                totalSize = task.TaskInfo.TotalSize;

                // Resolve leaves the task in a failed state, for example 103 when free space is
                // too small; only a task left RESOLVED is executed.
                if (task.TaskInfo.CurrentState == TASK_STATE.RESOLVED)
                {
                    return task.BeginExecute();
                }
                else
                {
                    errorCode = task.TaskInfo.ErrorCode;
                    Logger.E(TAG, "Copy task state error" + task.TaskInfo.CurrentState.ToString());
                    return false;
                }
            }
            catch (Exception exp)
            {
                // Any exception from resolving, such as a cancellation or an invalid folder or
                // file name, gives UNKNOWN_ERROR. The task stays registered in the manager.
                errorCode = JsonResult.UNKNOWN_ERROR;
                Logger.E(TAG, exp);
                return false;
            }
        }

        public event TaskInfoChangedEventHandler TaskInfoChanged;

        private void TaskInfo_TaskInfoChangedEvent(ITaskInfo currentInfo)
        {
            // With no subscriber, the event is silently dropped.
            if (this.TaskInfoChanged != null)
            {
                this.TaskInfoChanged(currentInfo);
            }
        }

        public void Cancel(String taskId)
        {
            this._tm.Cancel(taskId);
        }

        public ITaskInfo GetTaskInfo(String taskId)
        {
            return this._tm.GetTaskInfo(taskId);
        }
    }
}
