/*
 * Tracks a task's state machine and its aggregate progress counters, and notifies subscribers
 * through TaskInfoChangedEvent. ChangeState asserts that each transition is allowed and ignores
 * any request once the state is terminal. The OnTaskAction methods add per-action counts into the
 * totals during resolving and executing. Progress notifications are throttled to one per 100 ms
 * per phase, while every real state change raises the event. Members marked Synchronized lock on
 * the instance, so counter updates, state changes and event raising run one at a time.
 */
using System;
using MilaRo.Common.Diagnostics;
using System.Runtime.CompilerServices;

namespace MilaRo.Tasks
{
    public class TaskInfo : ITaskInfo
    {
        private const long TICKS_IN_ONE_SECOND = TimeSpan.TicksPerSecond;
        /// <summary>
        /// 100 ms in ticks, since one tick is 100 ns.
        /// </summary>
        private const long REPORT_RESOLVE_PROGRESS_TICKS = TimeSpan.TicksPerSecond / 10;
        private const long REPORT_EXECUTE_PROGRESS_TICKS = TimeSpan.TicksPerSecond / 10;

        public TaskInfo(string taskId) : this(taskId, TASK_STATE.WAITING) { }
        private string TAG = "TaskInfo";
        public TaskInfo(string taskId, TASK_STATE state)
        {
            _taskId = taskId;
            _currentState = state;
        }
        public long StartTime { set; get; }

        public string TaskId { get { return _taskId; } }

        private string _taskId;
        private TASK_STATE _currentState;

        public TASK_STATE CurrentState { get { return _currentState; } }


        public int ErrorCode { set; get; }

        public uint TotalCount { set; get; }

        public long TotalSize { set; get; }

        public uint CompletedCount { set; get; }

        public long CompletedSize { set; get; }

        public uint SkippedCount { set; get; }

        public long SkippedSize { set; get; }

        public uint TransferingCount { set; get; }

        public long TransferingSize { set; get; }

        public event TaskInfoChangedHandler TaskInfoChangedEvent;

        /// <summary>
        /// The switch checks the request against the current state; ERROR, COMPLETED and CANCELLED
        /// return early, so a terminal state never changes, and a request for the current state
        /// returns without an event.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ChangeState(TASK_STATE newState, int errorCode = 0)
        {
            switch (CurrentState)
            {
                case TASK_STATE.WAITING:
                    Assert.IsTrue(newState == TASK_STATE.WAITING || newState == TASK_STATE.RESOLVING || newState == TASK_STATE.ERROR || newState == TASK_STATE.CANCELLED, "Wrong state transfered");
                    break;
                case TASK_STATE.RESOLVING:
                    // The resolve throttle clock is stamped only here, when a change is requested
                    // while RESOLVING; until then it is zero, so the first resolve progress report
                    // always passes the throttle.
                    LastReportResolveProgressTicks = DateTime.Now.Ticks;
                    Assert.IsTrue(newState == TASK_STATE.WAITING || newState == TASK_STATE.RESOLVED || newState == TASK_STATE.CANCELLED || newState == TASK_STATE.ERROR, "Wrong state transfered");
                    break;
                case TASK_STATE.RESOLVED:
                    Assert.IsTrue(newState == TASK_STATE.WAITING || newState == TASK_STATE.EXECUTING || newState == TASK_STATE.CANCELLED || newState == TASK_STATE.ERROR, "Wrong state transfered");
                    break;
                case TASK_STATE.EXECUTING:
                    // The execute clock likewise stays zero until a change is requested while
                    // EXECUTING, so the first execute progress report always passes.
                    LastReportExecuteProgressTicks = DateTime.Now.Ticks;
                    // Unlike the earlier states, EXECUTING cannot go back to WAITING.
                    Assert.IsTrue(newState == TASK_STATE.COMPLETED || newState == TASK_STATE.CANCELLED || newState == TASK_STATE.ERROR, "Wrong state transfered");
                    break;
                case TASK_STATE.CANCELLING:
                    Assert.IsTrue(newState == TASK_STATE.CANCELLED || newState == TASK_STATE.ERROR, "Wrong state transfered");
                    break;
                case TASK_STATE.ERROR:
                case TASK_STATE.COMPLETED:
                case TASK_STATE.CANCELLED:
                    return;
            }

            if (_currentState == newState)
                return;

            // On any terminal state, everything not completed counts as skipped, replacing the
            // skip totals added from actions; for example, 10 total with 6 completed gives 4
            // skipped.
            if (newState == TASK_STATE.COMPLETED || newState == TASK_STATE.CANCELLED || newState == TASK_STATE.ERROR)
            {
                SkippedCount = TotalCount - CompletedCount;
                SkippedSize = TotalSize - CompletedSize;
            }


            _currentState = newState;
            // ErrorCode is written only on ERROR; other states keep the earlier value.
            if (newState == TASK_STATE.ERROR)
            {
                ErrorCode = errorCode;
            }

            RaiseTaskInfoChangeEvent();
        }

        private long LastReportResolveProgressTicks;
        private long LastReportExecuteProgressTicks;

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void OnTaskActionResolved(TaskAction sa)
        {
            // The task's totals are the sum of the totals of the actions resolved into it.
            Assert.IsTrue(_currentState == TASK_STATE.RESOLVING);
            TotalSize += sa.TotalSize;
            TotalCount += sa.TotalCount;

            ReportProgressIfNeeded();
        }

        /// <summary>
        /// Marks the action Working and counts it as in flight; it checks no state and raises no
        /// event.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void OnTaskActionExcuteStart(TaskAction sa)
        {
            sa.CurrentState = ActionState.Working;
            TransferingCount++;
        }

        /// <summary>
        /// Deltas go into the in-flight counters, which OnTaskActionExecuteStopped later takes back
        /// using the action's own TransferredSize and TransferingCount.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void OnTaskActionExecuteProgress(TaskAction sa, uint deltaOfTransferredCount, long deltaOfTransferredSize)
        {
            Assert.IsTrue(_currentState == TASK_STATE.EXECUTING || _currentState == TASK_STATE.CANCELLING, this.ToString());

            TransferingSize += deltaOfTransferredSize;
            TransferingCount += deltaOfTransferredCount;

            ReportProgressIfNeeded();
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void OnTaskActionExecuteStopped(TaskAction sa)
        {
            Assert.IsTrue(_currentState == TASK_STATE.EXECUTING || _currentState == TASK_STATE.CANCELLING, this.ToString());
            Logger.I(TAG, "OnTaskActionExecuteStopped: " + sa.ToString()+","+sa.TotalSize+","+sa.TransferredSize);

            //1. update transfer count, transfer size
            TransferingSize -= sa.TransferredSize;
            // Removes the one added at start plus whatever the action still reports in flight; an
            // action reporting 3 items in flight lowers TransferingCount by 4.
            TransferingCount -= 1;
            TransferingCount -= sa.TransferingCount;

            //2. update completed count, completed size
            CompletedSize += sa.CompletedSize;
            CompletedCount += sa.CompletedCount;

            //3. update skip count, skip size
            SkippedSize += sa.SkippedSize;
            SkippedCount += sa.SkippedCount;

            //4. finally, report the notification
            ReportProgressIfNeeded();
        }

        /// <summary>
        /// Only RESOLVING and EXECUTING can report, each when more than 100 ms have passed since
        /// that phase's last report; for example, 250 ms logs "2 * 100ms", and the clock then moves
        /// to now.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ReportProgressIfNeeded()
        {
            long nowTicks = DateTime.Now.Ticks;
            if (_currentState == TASK_STATE.RESOLVING && (nowTicks - LastReportResolveProgressTicks) > REPORT_RESOLVE_PROGRESS_TICKS)
            {
                Logger.I(TAG, "ReportResolveProgress: "+(nowTicks - LastReportResolveProgressTicks)/REPORT_RESOLVE_PROGRESS_TICKS+" * 100ms");
                RaiseTaskInfoChangeEvent();
                LastReportResolveProgressTicks = nowTicks;
            }
            else if (_currentState == TASK_STATE.EXECUTING && (nowTicks - LastReportExecuteProgressTicks) > REPORT_EXECUTE_PROGRESS_TICKS)
            {
                Logger.I(TAG, "ReportExecuteProgress: " + (nowTicks - LastReportExecuteProgressTicks) / REPORT_EXECUTE_PROGRESS_TICKS + " * 100ms");
                RaiseTaskInfoChangeEvent();
                LastReportExecuteProgressTicks = nowTicks;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        protected void RaiseTaskInfoChangeEvent()
        {
            // With no subscribers, nothing is computed or logged.
            if (TaskInfoChangedEvent == null)
                return;

            decimal percent = new decimal(0);
            if (TotalSize != 0)
            {
                // The percentage counts both finished and in-flight bytes, and stays 0 when
                // TotalSize is 0 to avoid dividing by zero.
                percent = (decimal)(TransferingSize + CompletedSize) / (decimal)TotalSize;
            }

            long now = DateTime.Now.Ticks;
            // Whole seconds since StartTime; under one second, no speed is logged. For example,
            // 5,120,000 bytes over 5 s gives 1000 KB/s.
            long costTime = (now - StartTime) / TICKS_IN_ONE_SECOND;
            if (costTime > 0)
            {
                long speed = (TransferingSize + CompletedSize) / costTime / 1024;
                Logger.I(TAG, "Task "+TaskId+" Speed: "+speed+" KB/s");
            }

            Logger.I(TAG, string.Format("Task ID:\t{0}\tState:\t{1}\tTotalSize:\t{2}\tCompletedSize:\t{3}\tTransferingSize:\t{4}\tTransferingCount:\t{5}\tTransferingPercent:\t{6}%\tSkipsize:\t{7}\tSkipCount:\t{8}",
                _taskId, _currentState, TotalSize, CompletedSize, TransferingSize, TransferingCount, percent * 100, SkippedSize, SkippedCount));

            if (TaskInfoChangedEvent != null)
            {
                // Handlers run on the calling thread while this instance's lock is held.
                TaskInfoChangedEvent(this);
            }
        }

        public static TaskInfo GetCopy(TaskInfo info)
        {
            // A shallow copy: it takes the field values at the time of the call and shares the
            // event's current handler list.
            return (TaskInfo)info.MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Format("Task ID:\t{0}\tState:\t{1}\tTotalSize:\t{2}\tCompletedSize:\t{3}\tTransferingSize:\t{4}\tTransferingCount:\t{5}\tCompletedCount:\t{6}",
                _taskId, _currentState, TotalSize, CompletedSize, TransferingSize, TransferingCount, CompletedCount);
        }
    }
}
