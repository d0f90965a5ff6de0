/*
 * HTTP servlet mounted at "/v1/clipboard/" that exposes an IContentClipboard implementation to
 * remote ClipboardClient instances. parts[0] selects the paste, cancel or progress action.
 * Arguments come from the "taskid" query parameter and, for paste, from a JSON body, and are
 * turned into the typed arguments the implementation expects. Its results are written back as JSON
 * using the same field names the client reads. Any exception thrown inside the switch, including
 * an unknown action, is answered with UNKNOWN_ERROR and the exception text instead of failing the
 * request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using HttpServer;
using MilaRo.Common;

namespace MilaRo.Content
{
    public class ClipboardServer : ServletBase
    {
        /// <summary>
        /// Does all the real work; this class only translates between HTTP/JSON and the interface
        /// calls.
        /// </summary>
        private IContentClipboard _impl;

        public ClipboardServer(IContentClipboard impl)
        {
            this._impl = impl;
        }

        public override String PrefixUrl
        {
            get { return "/v1/clipboard/"; }
        }

        public override void Process(IHttpContext context, string[] parts, IRequest request, IResponse response)
        {
            String action = parts[0];
            try
            {
                switch (action)
                {
                    case "paste":
                        {
                            String taskId = request.Parameters["taskid"] as String;
                            String body = this.GetReqeustBody(request);
                            // Malformed JSON throws here and ends up in the catch below as an
                            // UNKNOWN_ERROR reply.
                            JsonObject jo = JsonObject.Parse(body);
                            String source_device_id = jo.GetString("source_device_id");
                            String source_device_token = jo.GetString("source_device_token");
                            ContentCategory type = ContentHelper.GetContentCategory(jo.GetString("content_type"));
                            JsonArray containers = jo.GetArray("containers");
                            JsonArray items = jo.GetArray("items");
                            // A missing "containers" array still becomes an empty list, so the
                            // implementation receives an empty array and never null. A missing
                            // "items" array stays null.
                            List<ContentObject> containerIds = new List<ContentObject>();
                            if (containers != null)
                            {
                                for (int i = 0; i < containers.Length; i++)
                                {
                                    // An element that is not a JSON object becomes null here, and
                                    // the GetString call then throws into the catch.
                                    JsonObject jo1 = containers[i] as JsonObject;
                                    String id = jo1.GetString("id");
                                    String title = jo1.GetString("title");
                                    containerIds.Add(new ContentObject(id, title));
                                }
                            }

                            PasteItem [] pasteItems = null;
                            if (items != null)
                            {
                                pasteItems = new PasteItem[items.Length];
                                for (int i = 0; i < items.Length; i++)
                                {
                                    JsonObject pi = items.GetObject(i);
                                    pasteItems[i] = new PasteItem();
                                    pasteItems[i].Id = pi.GetString("id");
                                    pasteItems[i].FileName = pi.GetString("file_name");
                                    // file_size is read as an integer into the long FileSize,
                                    // matching what the client sends.
                                    pasteItems[i].FileSize = pi.GetInt("file_size");
                                    pasteItems[i].ModifiedTime = pi.GetString("last_modified");
                                }
                            }

                            long totalItems;
                            long totalSize;
                            int errorCode;
                            bool ret = _impl.Paste(taskId, source_device_id, type, containerIds.ToArray(), pasteItems, source_device_token,
                                out totalItems, out totalSize, out errorCode);

                            // Success replies carry the totals. Failure replies carry only the
                            // implementation's error code and no message.
                            JsonObject jr = null;
                            if (ret)
                            {
                                jr = JsonResult.Create();
                                jr["total_items"] = new JsonValue(totalItems);
                                jr["total_size"] = new JsonValue(totalSize);
                            }
                            else
                            {
                                jr = JsonResult.Create(errorCode, null);
                            }
                            this.SendBytes(context, response, jr.ToBytes());
                            break;
                        }
                    case "cancel":
                        {
                            String taskId = request.Parameters["taskid"] as String;
                            // Cancel is always answered with success; the implementation gives no
                            // result to report.
                            this._impl.Cancel(taskId);
                            JsonObject jr = JsonResult.Create();
                            this.SendBytes(context, response, jr.ToBytes());
                            break;
                        }
                    case "progress":
                        {
                            String taskId = request.Parameters["taskid"] as String;
                            // If the implementation returns null for an unknown task id, the
                            // property reads below throw and the catch replies with UNKNOWN_ERROR.
                            Tasks.ITaskInfo taskInfo = this._impl.GetTaskInfo(taskId);

                            JsonObject jr = JsonResult.Create();
                            jr["total_items"] = new JsonValue((long)taskInfo.TotalCount);
                            jr["total_size"] = new JsonValue(taskInfo.TotalSize);
                            jr["transferring_items"] = new JsonValue((long)taskInfo.TransferingCount);
                            jr["transferring_size"] = new JsonValue(taskInfo.TransferingSize);
                            jr["completed_items"] = new JsonValue((long)taskInfo.CompletedCount);
                            jr["completed_size"] = new JsonValue(taskInfo.CompletedSize);
                            jr["skipped_items"] = new JsonValue((long)taskInfo.SkippedCount);
                            jr["skipped_size"] = new JsonValue(taskInfo.SkippedSize);
                            // The state enum is sent as its number; ClipboardClient casts it back
                            // to TASK_STATE.
                            jr["current_state"] = new JsonValue((long)taskInfo.CurrentState);

                            this.SendBytes(context, response, jr.ToBytes());
                            break;
                        }
                    default:
                        {
                            // Thrown so that an unrecognised action reaches the same catch and
                            // gets a JSON error reply.
                            throw new NotSupportedException();
                        }
                }
            }
            catch (Exception exp)
            {
                // The reply includes the full exception text, stack trace included, as its
                // message.
                JsonObject jr = JsonResult.Create(JsonResult.UNKNOWN_ERROR, exp.ToString());
                this.SendBytes(context, response, jr.ToBytes());
            }
        }
    }
}
