/*
 * A download action for one file that also carries the source's modification time, which is
 * stamped on the finished copy.
 */
using System;
using MilaRo.Tasks;

namespace MilaRo.Content
{
    class SingleFileTaskAction : TaskAction
    {
        public DateTime Modified { get; set; }

        public SingleFileTaskAction(String sourceUri, String targetUri, long size, DateTime modified, SyncOperation so)
            : base(sourceUri, targetUri, 1, size, so)
        {
            this.Modified = modified;
        }
    }
}
