/*
 * Client-side implementation of IContentClipboard that forwards each call over HTTP to a
 * ClipboardServer instead of running the task locally. Paste turns its arguments into a JSON body
 * whose field names match what ClipboardServer reads, and posts it to "paste?taskid=...". Cancel
 * and GetTaskInfo send plain requests built with base.CreateUrl. A reply whose Result is 0 counts
 * as success, and any other value is handed back to the caller as the error code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using HttpServer;
using MilaRo.Tasks;
using MilaRo.Common;

namespace MilaRo.Content
{
    public class ClipboardClient : ClientBase, IContentClipboard
    {
        private String _serverUrl;
        private String _token;
        private String _deviceId;

        public ClipboardClient(String serverUrl, String token, String deviceId)
            : base(serverUrl, token, deviceId)
        {
            this._serverUrl = serverUrl;
            if (this._serverUrl.EndsWith("/"))
            {
                this._serverUrl = this._serverUrl.Remove(this._serverUrl.Length - 1);
            }
            this._token = token;
            this._deviceId = deviceId;
        }

        public bool Paste(String taskId, String sourceDeviceId, ContentCategory category,
                ContentObject[] containers, PasteItem[] items, String token,
                out long totalItems, out long totalSize, out int errorCode)
        {
            // The out values start at zero, so on failure the caller sees zero totals alongside
            // the error code.
            totalItems = 0;
            totalSize = 0;
            errorCode = 0;


            String url = base.CreateUrl("paste?taskid={0}", taskId);
            JsonObject jo = new JsonObject();
            jo["source_device_id"] = new JsonValue(sourceDeviceId);
            jo["content_type"] = new JsonValue(category.GetString());
            jo["source_device_token"] = new JsonValue(token);

            
            // A null array leaves the "containers" key out entirely rather than sending an empty
            // array; the server accepts either.
            if (containers != null)
            {
                JsonArray ja1 = new JsonArray();
                foreach (ContentObject ci in containers)
                {
                    JsonObject jo1 = new JsonObject();
                    jo1["id"] = new JsonValue(ci.ID);
                    jo1["title"] = new JsonValue(ci.Title);
                    ja1.Add(jo1);
                }
                jo["containers"] = ja1;
            }

            if (items != null)
            {
                JsonArray ja2 = new JsonArray();
                foreach (PasteItem pi in items)
                {
                    JsonObject jo2 = new JsonObject();
                    jo2["id"] = new JsonValue(pi.Id);
                    jo2["file_name"] = new JsonValue(pi.FileName);
                    jo2["file_size"] = new JsonValue(pi.FileSize);
                    // The modification time is sent as the caller's string unchanged; the
                    // receiving task parses it and falls back to the current time if it cannot.
                    jo2["last_modified"] = new JsonValue(pi.ModifiedTime); 
                    ja2.Add(jo2);
                }
                jo["items"] = ja2;
            }

            

            // Resolving a job on the far side walks every container before replying, so the
            // request gets the long timeout Consts.HTTP_REQUEST_TIMEOUT, 900 seconds.
            JsonResult jr = base.PostReq(url, jo, Consts.HTTP_REQUEST_TIMEOUT);

            // Totals are read only on success. For example, a reply with Result 103 gives
            // errorCode 103, totalItems 0 and a return value of false.
            if (jr.Result == 0)
            {
                totalItems = jr.GetInt("total_items");
                totalSize = jr.GetInt("total_size");
            }
            else
            {
                errorCode = jr.Result;
            }
            return jr.Result == 0;
        }

        public void Cancel(String taskId)
        {
            String url = base.CreateUrl("cancel?taskid={0}", taskId);
            // The reply is not checked, so a failed cancel is silent to the caller.
            base.Req(url, Consts.HTTP_REQUEST_TIMEOUT);
        }

        public ITaskInfo GetTaskInfo(String taskId)
        {
            String url = base.CreateUrl("progress?taskid={0}", taskId);
            JsonResult jr = base.Req(url, Consts.HTTP_REQUEST_TIMEOUT);
            // Any non-zero Result gives null, so callers must check for null before reading
            // progress.
            if (jr.Result == 0)
            {
                // current_state travels as a number and is cast back to TASK_STATE; the item
                // counts are cast to uint and the sizes stay long.
                return new TaskInfo(taskId, (TASK_STATE)jr.GetInt("current_state"))
                {
                    TotalCount = (uint)jr.GetInt("total_items"),
                    TotalSize = jr.GetInt("total_size"),
                    TransferingCount = (uint)jr.GetInt("transferring_items"),
                    TransferingSize = jr.GetInt("transferring_size"),
                    CompletedCount = (uint)jr.GetInt("completed_items"),
                    CompletedSize = jr.GetInt("completed_size"),
                    SkippedCount = (uint)jr.GetInt("skipped_items"),
                    SkippedSize = jr.GetInt("skipped_size")
                };
            }
            return null;
        }

        public event TaskInfoChangedEventHandler TaskInfoChanged;
    }
}
