/*
 * Routes HTTP requests from the HttpServer module pipeline to registered servlets by URL prefix.
 * Filters run first, in registration order, and any result other than Continue ends processing.
 * Otherwise the request path is matched against the prefixes, and the first matching servlet gets
 * the rest of the path split into segments. A servlet exception yields a 500 with the connection
 * closed, an unmatched path a 404, and any other exception a 500. The servlet and filter
 * collections are plain unlocked containers shared by the Register methods and Process.
 */
using System;
using HttpServer;
using HttpServer.Modules;
using MilaRo.Common;
using MilaRo.Common.Diagnostics;
using System.Collections.Generic;

namespace MilaRo
{
    public class ServletContainer : IModule
    {
        /// <summary>
        /// Keys always end with "/", so a prefix "/api" is stored as "/api/" and matches "/api/x"
        /// but not "/apix".
        /// </summary>
        private Dictionary<string, ServletBase> _servlets = new Dictionary<string, ServletBase>();
        private List<IServletFilter> _filters = new List<IServletFilter>();
        private const string TAG = "ServletContainer";

        public void RegisterServlet(ServletBase servlet)
        {
            Assert.NotNull(servlet);
            Assert.IsFalse(string.IsNullOrWhiteSpace(servlet.PrefixUrl));

            string prefixUrl = servlet.PrefixUrl;
            if (!prefixUrl.EndsWith("/"))
                prefixUrl += "/";

            // Normalising before the duplicate check makes "/api" and "/api/" count as the same
            // prefix.
            Assert.IsFalse(_servlets.ContainsKey(prefixUrl), "duplicate servlet prefix url: "+prefixUrl);
            _servlets.Add(prefixUrl, servlet);
        }

        public void RegisterFilter(IServletFilter filter)
        {
            Assert.NotNull(filter);
            _filters.Add(filter);
        }

        public ProcessingResult Process(RequestContext context)
        {
            try
            {
                foreach (IServletFilter filter in _filters)
                {
                    ProcessingResult result = filter.Process(context);
                    if (result != ProcessingResult.Continue)
                    {
                        if (Logger.IsD)
                            Logger.D(TAG, "Bypassed by Filter: From={0}, Uri={1}", context.HttpContext.RemoteEndPoint.ToString(), context.Request.Uri.AbsoluteUri);
                        return result;
                    }
                }

                string uriPath = context.Request.Uri.AbsolutePath;
                // The trailing slash lets a request path equal to a prefix, such as "/api", match
                // the stored "/api/".
                if (!uriPath.EndsWith("/"))
                    uriPath += "/";

                // When several prefixes match, such as "/" and "/api/" for "/api/x/", the first
                // key enumerated from the dictionary wins.
                foreach (string prefixUrl in _servlets.Keys)
                {
                    if (uriPath.StartsWith(prefixUrl))
                    {
                        ServletBase servlet = _servlets[prefixUrl];

                        // Example: path "/api/users/7/" under prefix "/api/" leaves "users/7/",
                        // which splits into ["users", "7"]; empty entries from doubled slashes are
                        // dropped.
                        string relativePath = uriPath.Substring(prefixUrl.Length);
                        string[] elements = relativePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                        try
                        {
                            if (Logger.IsD)
                                Logger.D(TAG, "Servlet.Process: From={0}, Uri={1}", context.HttpContext.RemoteEndPoint.ToString(), context.Request.Uri.AbsoluteUri);
                            servlet.Process(context.HttpContext, elements, context.Request, context.Response);
                            // A handled request returns Abort, while the error and not-found paths
                            // return SendResponse with a status set.
                            return ProcessingResult.Abort;
                        }
                        catch (Exception e)
                        {
                            Logger.W(TAG, "Servlet.Process Exception: From={0}, AbsoluteUri={1}, Exception={2}",context.HttpContext.RemoteEndPoint.Port, context.Request.Uri.AbsoluteUri, e);
                            context.Response.Status = System.Net.HttpStatusCode.InternalServerError;
                            // we need to close connection since we haven't read the whole stream or haven't any content-length header.
                            context.Response.Connection.Type = HttpServer.Headers.ConnectionType.Close;
                            return ProcessingResult.SendResponse;
                        }
                    }
                }

                // Reached when no prefix matched, including when no servlets are registered.
                Logger.W(TAG, "Unhandled Request: "+context.Request.Uri.AbsoluteUri);
                context.Response.Status = System.Net.HttpStatusCode.NotFound;
                return ProcessingResult.SendResponse;
            }
            catch (Exception e)
            {
                // Catches failures outside a servlet call, such as a filter throwing; unlike the
                // servlet path, it leaves the connection type unchanged.
                Logger.W(TAG, "Uncaught Exception: From={0}, AbsoluteUri={1}, Exception={2}", context.HttpContext.RemoteEndPoint.Port, context.Request.Uri.AbsoluteUri, e);
                context.Response.Status = System.Net.HttpStatusCode.InternalServerError;
                return ProcessingResult.SendResponse;
            }
        }
    }
}
