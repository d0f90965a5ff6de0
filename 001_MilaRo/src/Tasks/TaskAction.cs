/*
 * Holds one unit of work within a task: its source and target URIs, the operation, and counters
 * for total, completed, skipped and in-flight items and bytes. TaskBase and TaskInfo update these
 * counters and add them into task totals. A new action starts in the Waiting state.
 */
using System.Runtime.CompilerServices;
using MilaRo.Common.Diagnostics;

namespace MilaRo.Tasks
{
    public class TaskAction
    {
        public string SourceURI { get; set; }
        public string TargetURI { get; set; }

        public ActionState CurrentState { get; set; }

        public SyncOperation Operation { get; set; }

        public uint TotalCount { get; set; }
        public long TotalSize { get; set; }

        public uint CompletedCount { get; set; }
        public long CompletedSize { get; set; }

        public uint SkippedCount { get; set; }
        public long SkippedSize { get; set; }

        public uint TransferingCount { get; set; }
        public long TransferredSize { get; set; }

        public string NewName { get; set; }

        // for anything else, could be used for anything you want
        public object Cookie;

        public TaskAction()
        {
            CurrentState = ActionState.Waiting;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the state is Waiting before the totals are
        /// filled in.
        /// </summary>
        public TaskAction(string sourceUri, string targetUri, uint count, long size, SyncOperation so) : this()
        {
            SourceURI = sourceUri;
            TargetURI = targetUri;
            TotalCount = count;
            TotalSize = size;
            Operation = so;
        }
    }
}
