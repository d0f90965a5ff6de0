/*
 * Contract shared by ContentClipboard, which runs paste tasks locally, and ClipboardClient, which
 * sends the same calls over HTTP to ClipboardServer.
 */
using System;
using MilaRo.Tasks;

namespace MilaRo.Content
{
    public interface IContentClipboard
    {
        bool Paste(String taskId, String sourceDeviceId, 
            ContentCategory contentCategory, 
            ContentObject[] containers, PasteItem[] items, String token,
            out long totalItems, out long totalSize, out int errorCode);

        void Cancel(String taskId);

        ITaskInfo GetTaskInfo(String taskId);

        event TaskInfoChangedEventHandler TaskInfoChanged;
    }

    public delegate void TaskInfoChangedEventHandler(ITaskInfo info);
}
