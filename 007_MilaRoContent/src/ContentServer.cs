/*
 * Serves the content library over HTTP and answers with JSON or raw bytes. Process reads the
 * category from the first path part and the command from the second, then dispatches to one
 * handler per command. Each handler reads its query parameters, calls the shared ContentLibrary
 * singleton, and either fills a JSON object or streams bytes itself. The JSON handlers may replace
 * the object they are given, which is why it is passed by ref. The streaming handlers return true
 * once they have written the response, so Process skips its own send. Exceptions from handlers are
 * mapped to result codes, with a 404 status for missing files.
 */
using System;
using System.Linq;
using System.Net;
using System.Web;
using HttpAPI = HttpServer;
using MilaRo.Common;
using System.IO;

namespace MilaRo.Content
{
    /// <summary>
    /// Content server, provide interfaces and return json result
    /// </summary>
    public class ContentServer : ServletBase
    {
        /// <summary>
        /// Every ContentServer instance talks to the same process-wide library singleton.
        /// </summary>
        ContentLibrary cl = ContentLibrary.Instance;

        /// <summary>
        /// Gets the prefix URL.
        /// </summary>
        /// <value>The prefix URL.</value>
        public override string PrefixUrl
        {
            // Process treats parts[0] as the category and parts[1] as the command, as in a request
            // ending with <category>/browse.
            get { return "/v1/library/"; }
        }

        /// <summary>
        /// Processes the specified incoming request.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="parts">The parts.</param>
        /// <param name="request">The request.</param>
        /// <param name="response">The response.</param>
        public override void Process(HttpAPI.IHttpContext context, string[] parts, HttpAPI.IRequest request,
                                     HttpAPI.IResponse response)
        {
            // Default result object. Handlers may fill it or replace it, and whatever it holds at
            // the end is what gets sent.
            JsonObject jsonObject = new JsonObject();
            string command = string.Empty;

            // The outer try catches only ArgumentException, which covers a category string that
            // GetContentCategory cannot map; that exception's message becomes the error text.
            try
            {
                //build ContentCategory,throw Exception if fail
                ContentCategory category = ContentHelper.GetContentCategory(parts[0]);

                //basic parameters check
                if (parts.Length < 2)
                {
                    // A category with no command gets INVALID_ARGUMENT and the default message.
                    RenderInvalidArgumentJson(jsonObject);
                }
                else
                {
                    // Lower-casing makes command matching case-insensitive, so BROWSE and browse
                    // reach the same case.
                    command = parts[1].ToLower();

                    try
                    {
                        switch (command)
                        {

                            case "version":
                                ProccessGetVersion(ref jsonObject, category);
                                break;

                            case "browse":
                                ProccessBrowse(request, ref jsonObject, category);
                                break;

                            case "detail":
                                ProccessGetDetail(request, ref jsonObject, category);
                                break;

                            case "search":
                                ProccessSearch(request, ref jsonObject, category);
                                break;

                            // Thumbnail and content write their own response body. They return
                            // false only after putting INVALID_ARGUMENT into jsonObject, and break
                            // then falls through to the JSON send. A true result returns at once,
                            // so no JSON is appended to the streamed bytes.
                            case "thumbnail":
                                if (!ProccessGetThumbnail(context, request, response, ref jsonObject, category))
                                    break;
                                else
                                    return;

                            case "content":
                                if (!ProccessGetContent(context, request, response, ref jsonObject, category))
                                    break;
                                else
                                    return;

                            // An unknown command gets NOT_SUPPORTED with an empty error string.
                            default:
                                jsonObject["result"] = new JsonValue(JsonResult.NOT_SUPPORTED);
                                jsonObject["error"] = new JsonValue(String.Empty);
                                break;
                        }
                    }
                    catch (SharedFolderEmptyException)
                    {
                        // An empty shared folder is reported the same way as a missing file: a 404
                        // status, NOT_FOUND, and the request's id in the message.
                        var filePath = request.Parameters["id"];
                        response.Status = HttpStatusCode.NotFound;
                        jsonObject["result"] = new JsonValue(JsonResult.NOT_FOUND);
                        jsonObject["error"] = new JsonValue(String.Format("File not found: {0}", filePath));
                    }
                    catch (FileNotFoundException)
                    {
                        // Reached when ProccessGetContent finds no file at the resolved path, or
                        // when a library call throws it. The message names the id parameter, not
                        // the resolved path.
                        var filePath = request.Parameters["id"];
                        response.Status = HttpStatusCode.NotFound;
                        jsonObject["result"] = new JsonValue(JsonResult.NOT_FOUND);
                        jsonObject["error"] = new JsonValue(String.Format("File not found: {0}", filePath));
                    }
                    catch (NotSupportedException ex)
                    {
                        // The loop walks InnerException down to the deepest exception, so a
                        // wrapper around an I/O error reports the I/O error's message instead of
                        // its own.
                        jsonObject["result"] = new JsonValue(JsonResult.NOT_SUPPORTED);
                        Exception ex2 = ex;
                        while (ex2.InnerException != null)
                        {
                            ex2 = ex2.InnerException;
                        }
                        jsonObject["error"] = new JsonValue(ex2.Message);
                    }
                    catch (ArgumentException ex)
                    {
                        // Catch order matters here: ArgumentException and its subclasses, such as
                        // ArgumentNullException, land in this handler before the general one. They
                        // produce INVALID_ARGUMENT with the innermost message.
                        jsonObject["result"] = new JsonValue(JsonResult.INVALID_ARGUMENT);
                        Exception ex2 = ex;
                        while (ex2.InnerException != null)
                        {
                            ex2 = ex2.InnerException;
                        }
                        jsonObject["error"] = new JsonValue(ex2.Message);
                    }
                    catch (Exception ex)
                    {
                        // Anything else becomes UNKNOWN_ERROR, and the HTTP status is left as it
                        // was.
                        jsonObject["result"] = new JsonValue(JsonResult.UNKNOWN_ERROR);
                        Exception ex2 = ex;
                        while (ex2.InnerException != null)
                        {
                            ex2 = ex2.InnerException;
                        }
                        jsonObject["error"] = new JsonValue(ex2.Message);
                    }
                }
            }
            catch (ArgumentException ex)
            {
                // The category lookup's own message is kept; RenderInvalidArgumentJson falls back
                // to the generic text only when that message is null or empty.
                RenderInvalidArgumentJson(jsonObject, ex.Message);
            }

            // Every path that did not stream a body ends here, so successes and errors alike are
            // sent as serialized JSON.
            var buff = jsonObject.ToBytes();
            this.SendBytes(context, response, buff);
        }


        /// <summary>
        /// Returns false without touching the response when id is missing. Otherwise it resolves
        /// the id to a local file path through the library and streams that file.
        /// </summary>
        private bool ProccessGetContent(HttpAPI.IHttpContext context, HttpAPI.IRequest request,
                                        HttpAPI.IResponse response, ref JsonObject jsonObject, ContentCategory category)
        {
            string id = request.Parameters["id"];
            string contentUrl = "";

            if (string.IsNullOrEmpty(id))
            {
                RenderInvalidArgumentJson(jsonObject);
                return false;
            }

            contentUrl = cl.GetContentUrl(category, id);

            // Throwing instead of writing JSON lets Process turn a missing file into a 404 with
            // NOT_FOUND.
            if (!File.Exists(contentUrl))
            {
                throw new FileNotFoundException("file not found: " + contentUrl);
            }

            #region HTTP headers

            string ext = Path.GetExtension(contentUrl);
            string fileName = Path.GetFileName(contentUrl);
            // The content type comes from the file's extension. The disposition header marks the
            // body as a download under a URL-encoded file name; HttpUtility.UrlEncode turns a
            // space into '+'.
            response.ContentType.Value = HttpAPI.ContentTypeHelper.Instance().GetType(ext);
            response.Add(new HttpAPI.Headers.StringHeader("content-disposition",
                                                          String.Format("attachment; filename={0}",
                                                                        HttpUtility.UrlEncode(fileName))));

            #endregion

            // SendFile writes the body, and returning true tells Process not to send JSON after
            // it.
            this.SendFile(context, response, contentUrl);

            return true;
        }

        /// <summary>
        /// Needs id and an integer type, which is passed on as the thumbnail size kind. A missing
        /// id, a missing type or a non-numeric type such as "large" renders INVALID_ARGUMENT and
        /// returns false.
        /// </summary>
        private bool ProccessGetThumbnail(HttpAPI.IHttpContext context, HttpAPI.IRequest request,
                                          HttpAPI.IResponse response, ref JsonObject jsonObject, ContentCategory category)
        {
            string id = request.Parameters["id"];
            string typeString = request.Parameters["type"];
            int type = 0;

            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(typeString) || !int.TryParse(typeString, out type))
            {
                RenderInvalidArgumentJson(jsonObject);
                return false;
            }

            #region HTTP headers

            // The content type is always the one for .jpg, whatever kind of item the thumbnail
            // belongs to.
            string ext = ".jpg";
            string fileName;
            // An id ending in '/' names a folder, and its last non-empty segment becomes the file
            // name; for example, "music/rock/" gives "rock".
            if (id.EndsWith("/"))
            {
                //for folder
                string[] parts = id.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                fileName = parts[parts.Length - 1];
            }
            else
            {
                // For items, the download name comes from the thumbnail URL looked up with size
                // kind 0, while the bytes below use the requested type.
                string thumbnailURL = cl.GetThumbnailUrl(category, id, 0);
                fileName = Path.GetFileName(thumbnailURL);
            }

            response.ContentType.Value = HttpAPI.ContentTypeHelper.Instance().GetType(ext);
            response.Add(new HttpAPI.Headers.StringHeader("content-disposition",
                                                          String.Format("attachment; filename={0}", HttpUtility.UrlEncode(fileName))));

            #endregion

            // The headers are set before the thumbnail bytes are fetched, and the bytes are then
            // sent as they are.
            this.SendBytes(context, response, cl.GetThumbnail(category, id, type));

            return true;
        }

        /// <summary>
        /// start and count must both parse as integers. keyword may be absent and is then treated
        /// as empty, and the type string is converted by ContentHelper.
        /// </summary>
        private void ProccessSearch(HttpAPI.IRequest request, ref JsonObject jsonObject, ContentCategory category)
        {
            string keyword = request.Parameters["keyword"];
            string searchTypeString = request.Parameters["type"];
            string startString = request.Parameters["start"];
            string countString = request.Parameters["count"];
            int start = 0;
            int count = 0;

            if (string.IsNullOrEmpty(startString) || string.IsNullOrEmpty(countString) ||
                !int.TryParse(startString, out start) || !int.TryParse(countString, out count))
            {
                RenderInvalidArgumentJson(jsonObject);
                return;
            }

            SearchType searchType = SearchType.All;
            // An ArgumentException from the type conversion or from the search itself is caught
            // here. The client therefore gets the generic "Invalid arguments" text rather than the
            // exception's own message.
            try
            {
                searchType = ContentHelper.StringToSearchType(searchTypeString);
                if (keyword == null)
                    keyword = string.Empty;

                ContentResultSet result = cl.Search(category, keyword, searchType, start, count);

                // Assigning through ref replaces the caller's object, which is how Process ends up
                // sending the result-set JSON.
                jsonObject = GetContentResultSetJsonObject(result);
            }
            catch (ArgumentException)
            {
                RenderInvalidArgumentJson(jsonObject);
            }
        }

        /// <summary>
        /// Only id is required, and it is passed to the library as the uri for GetProperties.
        /// </summary>
        private void ProccessGetDetail(HttpAPI.IRequest request, ref JsonObject jsonObject, ContentCategory category)
        {
            string id = request.Parameters["id"];
            if (string.IsNullOrEmpty(id))
            {
                RenderInvalidArgumentJson(jsonObject);
                return;
            }

            ContentProperties details = cl.GetProperties(category, id);

            jsonObject = GetContentDetailJsonObject(details);
        }

        private void ProccessBrowse(HttpAPI.IRequest request, ref JsonObject jsonObject, ContentCategory category)
        {
            // parent is not checked, so a request without it reaches Browse with null. A
            // non-numeric start or count, such as count=all, renders INVALID_ARGUMENT.
            string parentId = request.Parameters["parent"];
            string startString = request.Parameters["start"];
            string countString = request.Parameters["count"];
            int start = 0;
            int count = 0;

            if (string.IsNullOrEmpty(startString) || string.IsNullOrEmpty(countString) ||
                !int.TryParse(startString, out start) || !int.TryParse(countString, out count))
            {
                RenderInvalidArgumentJson(jsonObject);
                return;
            }

            ContentResultSet result = cl.Browse(category, parentId, start, count);
            jsonObject = GetContentResultSetJsonObject(result);
        }

        private void ProccessGetVersion(ref JsonObject jsonObject, ContentCategory category)
        {
            // Unlike the other JSON handlers, this one writes into the existing object instead of
            // replacing it.
            string version = cl.GetVersion(category);
            jsonObject["result"] = new JsonValue(JsonResult.SUCC);
            jsonObject["version"] = new JsonValue(version);
        }

        /// <summary>
        /// Renders the invalid argument json.
        /// </summary>
        /// <param name="jsonObject">The json object.</param>
        /// <param name="errorMessage"></param>
        public void RenderInvalidArgumentJson(JsonObject jsonObject, string errorMessage = null)
        {
            // Writes into the given object and leaves its other keys in place; a null or empty
            // message becomes "Invalid arguments".
            jsonObject["result"] = new JsonValue(JsonResult.INVALID_ARGUMENT);
            jsonObject["error"] = new JsonValue(string.IsNullOrEmpty(errorMessage) ? "Invalid arguments" : errorMessage);
        }

        /// <summary>
        /// Get JsonObject of ContentResultSet
        /// </summary>
        /// <param name="result">result</param>
        /// <returns>JsonObject</returns>
        public static JsonObject GetContentResultSetJsonObject(ContentResultSet result)
        {
            // Builds a fresh object holding result SUCC and both totals, followed by one array for
            // containers and one for items.
            JsonObject jsonObject = new JsonObject();

            jsonObject["result"] = new JsonValue(JsonResult.SUCC);
            // Counts are widened to long before they are wrapped in JsonValue.
            jsonObject["total_containers_count"] = new JsonValue((long)result.TotalContainerCount);
            jsonObject["total_items_count"] = new JsonValue((long)result.TotalItemCount);

            JsonArray containers = new JsonArray();

            foreach (ContentContainer container in result.Containers)
            {
                JsonObject containerJsonObject = new JsonObject();

                // The container id and both child counts are always written; the title is written
                // only when it is non-empty.
                containerJsonObject["id"] = new JsonValue(container.ID);

                if (!string.IsNullOrEmpty(container.Title))
                    containerJsonObject["title"] = new JsonValue(container.Title);

                containerJsonObject["sub_containers_count"] = new JsonValue((long)container.TotalContainerCount);
                containerJsonObject["sub_items_count"] = new JsonValue((long)container.TotalItemCount);

                containers.Add(containerJsonObject);
            }

            jsonObject["containers"] = containers;

            JsonArray items = new JsonArray();
            foreach (ContentItem item in result.Items)
            {
                JsonObject itemJsonObject = new JsonObject();
                // These five fields appear on every item, with modified converted by
                // ContentHelper.DateTimeToUTC.
                itemJsonObject["id"] = new JsonValue(item.ID);
                itemJsonObject["title"] = new JsonValue(item.Title);
                itemJsonObject["filename"] = new JsonValue(item.Filename);
                itemJsonObject["filesize"] = new JsonValue(item.FileSize);                
                itemJsonObject["modified"] = new JsonValue(ContentHelper.DateTimeToUTC(item.Modified));


                // Only the first matching branch adds type-specific fields; an item of none of the
                // three types carries just the common fields and mimetype. Optional string fields
                // are left out when null or empty, while durations, dimensions and times are
                // always written.
                if (item is VideoItem)
                {
                    VideoItem vItem = item as VideoItem;
                    itemJsonObject["duration"] = new JsonValue(vItem.Duration);
                    itemJsonObject["dimension"] = new JsonValue(vItem.Dimension);

                    if (!string.IsNullOrEmpty(vItem.Artist))
                        itemJsonObject["artist"] = new JsonValue(vItem.Artist);

                    itemJsonObject["taken_time"] = new JsonValue(ContentHelper.DateTimeToUTC(vItem.TakenTime));

                    if (!string.IsNullOrEmpty(vItem.Location))
                        itemJsonObject["location"] = new JsonValue(vItem.Location);

                    itemJsonObject["import_time"] = new JsonValue(ContentHelper.DateTimeToUTC(vItem.ImportTime));

                    if (!string.IsNullOrEmpty(vItem.VideoBitrate))
                        itemJsonObject["video_bitrate"] = new JsonValue(vItem.VideoBitrate);

                    if (!string.IsNullOrEmpty(vItem.VideoCodec))
                        itemJsonObject["video_codec"] = new JsonValue(vItem.VideoCodec);

                    if (!string.IsNullOrEmpty(vItem.AudioBitrate))
                        itemJsonObject["audio_bitrate"] = new JsonValue(vItem.AudioBitrate);

                    if (!string.IsNullOrEmpty(vItem.AudioCodec))
                        itemJsonObject["audio_codec"] = new JsonValue(vItem.AudioCodec);

                    if (!string.IsNullOrEmpty(vItem.Fps))
                        itemJsonObject["fps"] = new JsonValue(vItem.Fps);

                    if (!string.IsNullOrEmpty(vItem.Camera))
                        itemJsonObject["camera"] = new JsonValue(vItem.Camera);

                    if (!string.IsNullOrEmpty(vItem.CameraType))
                        itemJsonObject["camera_type"] = new JsonValue(vItem.CameraType);

                    if (!string.IsNullOrEmpty(vItem.Language))
                        itemJsonObject["language"] = new JsonValue(vItem.Language);
                }
                else if (item is MusicItem)
                {
                    MusicItem mItem = item as MusicItem;
                    itemJsonObject["duration"] = new JsonValue(mItem.Duration);

                    if (!string.IsNullOrEmpty(mItem.Artist))
                        itemJsonObject["artist"] = new JsonValue(mItem.Artist);

                    if (!string.IsNullOrEmpty(mItem.Genre))
                        itemJsonObject["genre"] = new JsonValue(mItem.Genre);

                    if (!string.IsNullOrEmpty(mItem.Album))
                        itemJsonObject["album"] = new JsonValue(mItem.Album);

                    itemJsonObject["import_time"] = new JsonValue(ContentHelper.DateTimeToUTC(mItem.ImportTime));

                    // Music bitrate and codec use the same audio_bitrate and audio_codec keys as
                    // video items.
                    if (!string.IsNullOrEmpty(mItem.Bitrate))
                        itemJsonObject["audio_bitrate"] = new JsonValue(mItem.Bitrate);

                    if (!string.IsNullOrEmpty(mItem.Codec))
                        itemJsonObject["audio_codec"] = new JsonValue(mItem.Codec);
                    
                    if (!string.IsNullOrEmpty(mItem.Composer))
                        itemJsonObject["composer"] = new JsonValue(mItem.Composer);

                    // Track is widened to long, the same way the counts are.
                    itemJsonObject["track"] = new JsonValue((long)mItem.Track);
                }
                else if (item is PhotoItem)
                {
                    PhotoItem pItem = item as PhotoItem;
                    itemJsonObject["dimension"] = new JsonValue(pItem.Dimension);

                    if (!string.IsNullOrEmpty(pItem.Album))
                        itemJsonObject["album"] = new JsonValue(pItem.Album);

                    itemJsonObject["taken_time"] = new JsonValue(ContentHelper.DateTimeToUTC(pItem.TakenTime));

                    if (!string.IsNullOrEmpty(pItem.Location))
                        itemJsonObject["location"] = new JsonValue(pItem.Location);

                    itemJsonObject["import_time"] = new JsonValue(ContentHelper.DateTimeToUTC(pItem.ImportTime));

                    if (!string.IsNullOrEmpty(pItem.Camera))
                        itemJsonObject["camera"] = new JsonValue(pItem.Camera);

                    if (!string.IsNullOrEmpty(pItem.CameraType))
                        itemJsonObject["camera_type"] = new JsonValue(pItem.CameraType);

                    if (!string.IsNullOrEmpty(pItem.Orientation))
                        itemJsonObject["orientation"] = new JsonValue(pItem.Orientation);
                }

                // Mimetype is tested only for null, so an empty string is still written.
                if (item.Mimetype != null)
                    itemJsonObject["mimetype"] = new JsonValue(item.Mimetype);

                items.Add(itemJsonObject);
            }
            jsonObject["items"] = items;



            return jsonObject;
        }

        /// <summary>
        /// Get JsonObject of metadata
        /// </summary>
        /// <param name="details">metadata</param>
        /// <returns>JsonObject</returns>
        public static JsonObject GetContentDetailJsonObject(ContentProperties details)
        {
            // Starts with result SUCC, then copies each property as a top-level key.
            JsonObject jsonObject = new JsonObject();
            jsonObject["result"] = new JsonValue(JsonResult.SUCC);

            foreach (var kv in details)
            {

                var value = kv.Value;

                // Values for keys listed in Constants.METADATA_DATETIME_KEYS are parsed with
                // Convert.ToDateTime and reformatted. A value that does not parse throws
                // FormatException, which Process reports as UNKNOWN_ERROR.
                if (Constants.METADATA_DATETIME_KEYS.Contains(kv.Key))
                    value = ContentHelper.DateTimeToUTC(Convert.ToDateTime(kv.Value));

                // A key already present is skipped, so a property named result cannot overwrite
                // SUCC and a repeated key keeps its first value. Null or empty values are left
                // out.
                if (!jsonObject.Keys.Contains(kv.Key) && !string.IsNullOrEmpty(value))
                {
                    jsonObject[kv.Key] = new JsonValue(value);
                }
            }

            return jsonObject;
        }


    }
}
