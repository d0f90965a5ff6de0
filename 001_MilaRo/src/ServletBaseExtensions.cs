/*
 * Writes servlet responses through the HttpServer library's ResponseWriter: empty bodies, error
 * text, raw bytes, and files with single byte-range support. Each helper sets status and
 * Content-Length before calling SendHeaders, because the writer sends headers first and the body
 * after. SendFile falls back to SendError or SendVoid for missing files, open failures, empty
 * files and unsatisfiable ranges. GetReqeustBody covers the request side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using HttpServer;
using System.Net;
using HttpServer.Headers;
using HttpServer.Messages;
using System.Runtime.Serialization.Json;
using MilaRo.Common.Diagnostics;

namespace MilaRo
{
    public static class ServletBaseExtensions
    {
        private const string TAG = "Servlet";
        /// <summary>
        /// An empty MemoryStream matches the zero Content-Length, so the client expects no body.
        /// </summary>
        public static void SendVoid(this ServletBase _this, IHttpContext context, IResponse response, HttpStatusCode status)
        {
            if (Logger.IsD) Logger.D(TAG, "Sending Void: From={0}, Uri={1}, Status={2}", context.RemoteEndPoint.ToString(), context.Request.Uri.AbsoluteUri, status.ToString());
            response.Status = status;
            response.ContentLength.Value = 0;
            ResponseWriter writer = HttpFactory.Current.Get<ResponseWriter>();
            writer.SendHeaders(context, response);
            writer.SendBody(context, new MemoryStream());
        }

        public static void SendError(this ServletBase _this, IHttpContext context, IResponse response, HttpStatusCode status, string error)
        {
            Logger.I(TAG, "Sending Error: From={0}, Uri={1}, Status={2}, Error={3}", context.RemoteEndPoint.ToString(), context.Request.Uri.AbsoluteUri, status.ToString(), error);
            // Content-Length is the byte count after encoding with Encoding.Default, not the
            // character count of the message.
            var body = System.Text.Encoding.Default.GetBytes(error);
            response.Status = status;
            response.ContentLength.Value = body.Length;
            ResponseWriter writer = HttpFactory.Current.Get<ResponseWriter>();
            writer.SendHeaders(context, response);
            writer.SendBody(context, new MemoryStream(body));
        }

        public static void SendFile(this ServletBase _this, IHttpContext context, IResponse response, string filePath)
        {
            Logger.I(TAG, "Sending File: From={0}, Uri={1}, FilePath={2}", context.RemoteEndPoint.ToString(), context.Request.Uri.AbsoluteUri, filePath);
            var request = context.Request;
            if (!File.Exists(filePath))
            {
                SendError(_this, context, response, HttpStatusCode.NotFound, filePath + " Not Found");
                return;
            }
            FileStream file = null;
            try
            {
                // FileShare.ReadWrite lets the file be served while another process still has it
                // open for writing.
                file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception ex)
            {
                SendError(_this, context, response, HttpStatusCode.InternalServerError, "Open File " + filePath + " Failed: " + ex.ToString());
                return;
            }
            try
            {
                // An empty file gets 200 with no body, and any Range header is ignored.
                if (file.Length == 0)
                {
                    SendVoid(_this, context, response, HttpStatusCode.OK);
                    return;
                }

                long from = 0; //start position
                long to = file.Length - 1; //end position
                {//parse range
                    var range = request.Headers["Range"];
                    if (range != null)
                    {
                        var rangeStr = range.HeaderValue.Trim();
                        if (rangeStr.StartsWith("bytes="))
                        {
                            var str = rangeStr.Remove(0, "bytes=".Length);
                            int index = str.IndexOf('-');
                            if (index >= 0)
                            {
                                long pos = 0;
                                if (long.TryParse(str.Substring(0, index), out pos))
                                {
                                    from = pos;
                                }
                                if (long.TryParse(str.Substring(index + 1), out pos))
                                {
                                    if (index == 0) from = Math.Max(0, file.Length - pos);
                                    else to = Math.Min(pos, file.Length - 1);
                                }
                            }
                        }
                    }
                }

                // A start past the end, such as bytes=1200- on a 1000-byte file, leaves from above
                // to and gets 416 with no body.
                if (from < 0 || to >= file.Length || from > to)
                {
                    SendVoid(_this, context, response, HttpStatusCode.RequestedRangeNotSatisfiable);
                    return;
                }

                // Any Range header switches to 206, even one that parsed to the whole file, with a
                // Content-Range such as bytes 800-999/1000; without one, the caller's status
                // stands.
                if (request.Headers["Range"] != null)
                {
                    if (Logger.IsD) Logger.D(TAG, "Sending Range: From={0}, FilePath={1}, Range={2}", context.RemoteEndPoint.ToString(), filePath, string.Format("bytes {0}-{1}/{2}", from, to, file.Length));
                    response.Add(new StringHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", from, to, file.Length)));
                    response.Status = HttpStatusCode.PartialContent;
                }
                long length = to - from + 1;
                response.ContentLength.Value = length;
                // The content type comes from the file extension only when the caller has not
                // already set one.
                if (response.ContentType == null)
                {
                    response.ContentType = new ContentTypeHeader(HttpServer.ContentTypeHelper.Instance().GetType(Path.GetExtension(filePath)));
                }

                try
                {
                    ResponseWriter writer = HttpFactory.Current.Get<ResponseWriter>();
                    writer.SendHeaders(context, response);
                    // HEAD gets the same headers, including the range length, but no body.
                    if (string.Compare(request.Method, "HEAD", true) == 0)
                    {
                        return;
                    }
                    file.Position = from;
                    // Streams the range in 16 KB blocks from the start offset. A read that returns
                    // nothing before the range is complete raises IOException, which the catch
                    // below logs.
                    byte[] buffer = new byte[16384];
                    var remain = length;
                    while (remain > 0)
                    {
                        var toread = remain > buffer.Length ? buffer.Length : remain;
                        var readed = file.Read(buffer, 0, (int)toread);
                        if (readed <= 0) throw new IOException("can't read from file: " + filePath);
                        // A null connection stream ends the transfer quietly.
                        if (context.Stream == null)
                        {
                            return;
                        }

                        if (Logger.IsT) Logger.T(TAG, "Sending Block: From={0}, Count={1}", context.RemoteEndPoint.ToString(), file.Position - from);
                        context.Stream.Write(buffer, 0, readed);
                        remain -= readed;
                    }
                }
                catch (Exception ex) // Client closed the session, so forget about it.
                {
                    // Headers have already been sent at this point, so failures are only logged;
                    // no error response can follow them.
                    Logger.W(TAG, "SendFile Error: From={0}, FilePath={1}, Exception={2}", context.RemoteEndPoint.ToString(), filePath, ex);
                }
            }
            finally
            {
                // Runs on every path after the file opened, including the empty-file and 416 early
                // returns. Errors closing the response body are ignored so the file still gets
                // closed.
                try { response.Body.Close(); }
                catch (Exception) { }
                file.Close();
            }
        }

        /// <summary>
        /// Leaves response.Status as the caller set it; only Content-Length and the body are
        /// written here.
        /// </summary>
        public static void SendBytes(this ServletBase _this, IHttpContext context, IResponse response, byte[] body)
        {
            if (Logger.IsD) Logger.D(TAG, "Sending Bytes: From={0}, Uri={1}, Bytes={2}", context.RemoteEndPoint.ToString(), context.Request.Uri.AbsoluteUri, body.Length);
            response.ContentLength.Value = body.Length;
            ResponseWriter writer = HttpFactory.Current.Get<ResponseWriter>();
            writer.SendHeaders(context, response);
            writer.SendBody(context, new MemoryStream(body));
        }

        public static string GetReqeustBody(this ServletBase _this, IRequest request)
        {
            // Reads the whole body as text, decoded as UTF-8 unless a byte-order mark says
            // otherwise.
            StreamReader sr = new StreamReader(request.Body);
            return sr.ReadToEnd();
        }
    }
}
