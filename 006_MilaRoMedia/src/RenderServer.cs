/*
 * RenderServer turns HTTP requests under /v1/player/ into calls on one IMediaRender and its
 * IPlayingList, and answers every request with JSON bytes. Process takes parts[0] as the command
 * and, for the playlist command, parts[1] as a subcommand, then hands off to one private handler
 * per command. Each handler calls the player and builds a JsonResult whose code is 0 on success or
 * an error code such as INVALID_ARGUMENT or CHANGED. Playlist edits carry the client's version,
 * and the reply to an applied edit reports the list's version read after the change. Exceptions
 * thrown by any handler are caught in Process and sent back as UNKNOWN_ERROR.
 */
using System;
using System.IO;
using System.Collections.Generic;
using HttpServer;
using System.Linq;
using MilaRo.Common;
using MilaRo.Common.Diagnostics;

namespace MilaRo.Media {
    /// <summary>
    /// Play 
    /// </summary>
    public class RenderServer : ServletBase {
        /// <summary>
        /// Log tag passed to every Logger.W call in this class.
        /// </summary>
        private const string TAG = "RenderServer";
         
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="impl">player instance</param>
        public RenderServer(IMediaRender impl) {
            // Stored without a null check: only PlayerStatus tests for null, and a null player
            // makes other handlers throw, which Process reports as UNKNOWN_ERROR.
            this.player = impl; 
        }
          
        /// <summary>
        /// Prefix Url
        /// </summary>
        public override string PrefixUrl {
            get { return "/v1/player/"; }
        }

        /// <summary>
        /// override it to process
        /// </summary>
        /// <param name="context">Request Context</param>
        /// <param name="parts">url parts</param>
        /// <param name="request">request</param>
        /// <param name="response">response</param>
        public override void Process(IHttpContext context, string[] parts, IRequest request, IResponse response) {
            // Only the command is lower-cased, so its match ignores case; parts[1] is compared
            // exactly as sent.
            string method = parts[0].ToLower();
            // Stays null only if a handler returns null, in which case an empty 400 reply is sent
            // instead of JSON.
            byte[] data = null;
            try {
                switch (method) {
                    case CmdConst.Render.Play: data = PlayerPlay(request); break;
                    case CmdConst.Render.Resume: data = PlayerResume(); break;
                    case CmdConst.Render.Pause: data = PlayerPause(); break;
                    case CmdConst.Render.Stop: data = PlayerStop(); break;
                    case CmdConst.Render.Status: data = PlayerStatus(); break;
                    case CmdConst.Render.Seek: data = PlayerSeek(request); break;
                    case CmdConst.Render.Volume: data = PlayerVolume(request); break;
                    case CmdConst.Render.Mute: data = PlayerMute(request); break;
                    case CmdConst.Render.Next: data = PlayerNext(); break;
                    case CmdConst.Render.Prev: data = PlayerPrev(); break;
                    case CmdConst.Render.Closed: data = PlayerClosed(); break;
                    case "rotateleft": data = RotateLeft(); break;
                    case "rotateright": data = RotateRight(); break;
                    case CmdConst.Render.Playlist:
                        // Read without a length check; with no second segment the array access
                        // throws and the catch below turns it into UNKNOWN_ERROR.
                        string submethod = parts[1];
                        switch (submethod) {
                            case CmdConst.Playlist.Get: data = PlaylistGet(); break;
                            case CmdConst.Playlist.Clear: data = PlaylistClear(); break;
                            case CmdConst.Playlist.Insert: data = PlaylistInsert(request); break;
                            case CmdConst.Playlist.Delete: data = PlaylistDelete(request); break;
                            case CmdConst.Playlist.Move: data = PlaylistMove(request); break;
                            default:
                                JsonResult jr = JsonResult.Create(JsonResult.NOT_SUPPORTED, "Not support method: " + method + "/" + submethod);
                                data = jr.ToBytes();
                                break;
                        }
                        break;
                    default:
                        JsonResult jr2 = JsonResult.Create(JsonResult.NOT_SUPPORTED, "Not support method: " + method);
                        data = jr2.ToBytes();
                        break;
                }
            } catch (Exception ex) {
                // Any handler failure, such as int.Parse throwing in PlayerVolume, still yields a
                // JSON reply carrying the exception message.
                Logger.W(TAG, ex);
                JsonResult jr = JsonResult.Create(JsonResult.UNKNOWN_ERROR, ex.Message);
                data = jr.ToBytes();
            }

            if (data != null) {
                SendBytes(context, response, data);
            } else {
                SendVoid(context, response, System.Net.HttpStatusCode.BadRequest);
                Assert.Fail("Media render server not reponse");
                Logger.W(TAG,"No response");
            }
        }

        /// <summary>
        /// Set once in the constructor and used by every request this servlet handles.
        /// </summary>
        IMediaRender player;
        private byte[] PlayerPlay(IRequest request) {
            string startIndexStr = request.QueryString["index"];
            int startIndex = 0;
            JsonResult jr;
            // TryParse fails on a missing, non-numeric or out-of-int-range index, so Play is not
            // called and INVALID_ARGUMENT is returned; 0 is not used as a default.
            if (int.TryParse(startIndexStr, out startIndex)) {
                player.Play(startIndex);
                jr = JsonResult.Create(0, null);
            } else {
                jr = JsonResult.Create(JsonResult.INVALID_ARGUMENT, startIndexStr + "is a availd argument");
            }
            return jr.ToBytes();
        }

        private byte[] PlayerResume() {
            player.Resume();
            JsonResult jr = JsonResult.Create(0, null);
            return jr.ToBytes();
        }

        private byte[] PlayerPause() {
            player.Pause();
            JsonResult jr = JsonResult.Create(0, null);
            return jr.ToBytes();
        }
        private byte[] PlayerStop() {
            player.Stop();
            JsonResult jr = JsonResult.Create(0, null);
            return jr.ToBytes();
        }

        private byte[] PlayerStatus() {
            // Starts as a success result; the status fields below are added to this same object.
            JsonResult jr = JsonResult.Create(0, null);
            try {
                // The only handler that checks the player for null before using it.
                if (player == null) {
                    jr = JsonResult.Create(JsonResult.UNKNOWN_ERROR, "Player is null reference");
                    return jr.ToBytes();
                }
                // Integer values are widened to long for JsonValue, and mute is sent as 1 or 0.
                jr["current_index"] = new JsonValue((long)player.PlayingList.CurrentIndex);
                jr["duration"] = new JsonValue(player.Duration);
                jr["last_error"] = new JsonValue((long)player.ErrorCode);
                jr["mute"] = new JsonValue((long)(player.Mute ? 1 : 0));
                // Each of the five PlayState values maps to a lower-case string; a value outside
                // them would leave "state" unset.
                switch (player.CurrentState) {
                    case PlayState.Buffering: jr["state"] = new JsonValue("buffering"); break;
                    case PlayState.Playing: jr["state"] = new JsonValue("playing"); break;
                    case PlayState.Paused: jr["state"] = new JsonValue("paused"); break;
                    case PlayState.Stopped: jr["state"] = new JsonValue("stopped"); break;
                    case PlayState.Closed: jr["state"] = new JsonValue("closed"); break;
                }
                // The same version that the playlist insert, delete and move handlers compare with
                // the client's version.
                jr["playlist_version"] = new JsonValue(player.PlayingList.Version);
                jr["position"] = new JsonValue(player.Position);
                jr["volume"] = new JsonValue((long)player.Volume);

            } catch (Exception ex) {
                Logger.W(TAG, ex);
                jr = JsonResult.Create(JsonResult.UNKNOWN_ERROR, ex.Message);
            }
            return jr.ToBytes();
        }

        private byte[] PlayerSeek(IRequest request) {
            string seekStr = request.QueryString["value"];
            int seek = 0;
            JsonResult jr;
            // The value is parsed as int and widened to the long Position; a number beyond int
            // range fails TryParse and is rejected.
            if (int.TryParse(seekStr, out seek)) {
                player.Position = seek;
                jr = JsonResult.Create(0, null);
            } else {
                jr = JsonResult.Create(JsonResult.INVALID_ARGUMENT, seekStr + "is a availd argument");
            }
            return jr.ToBytes();
        }

        private byte[] PlayerVolume(IRequest request) {
            string volumeStr = request.QueryString["value"];
            // Unlike Play and Seek, int.Parse throws on a missing or non-numeric value, and
            // Process then answers UNKNOWN_ERROR rather than INVALID_ARGUMENT.
            int volume = int.Parse(volumeStr);

            JsonResult jr;

            // Bounds are inclusive: 0 and 100 are accepted, while 101 or -1 returns
            // INVALID_ARGUMENT and leaves the volume unchanged.
            if (volume >= 0 && volume <= 100) {
                player.Volume = volume;
                jr = JsonResult.Create(0, null);
            } else {
                jr = JsonResult.Create(JsonResult.INVALID_ARGUMENT, volumeStr + "is out of the volume range");
            }
            return jr.ToBytes();
        }

        private byte[] PlayerMute(IRequest request) {
            string muteStr = request.QueryString["value"];
            // Only the exact string "1" mutes; anything else, including "true" or a missing value
            // (Compare with null is not 0), unmutes.
            player.Mute = string.Compare(muteStr,"1")==0;

            JsonResult jr = JsonResult.Create(0, null);
            
            return jr.ToBytes();
        }

        private byte[] PlayerNext() {
            player.Next();
            JsonResult jr = JsonResult.Create(0, null);
            return jr.ToBytes();
        }
        private byte[] PlayerPrev() {
            player.Prev();
            JsonResult jr = JsonResult.Create(0, null);
            return jr.ToBytes();
        }
        private byte[] PlayerClosed() {
            player.Closed();
            JsonResult jr = JsonResult.Create(0, null);
            return jr.ToBytes();
        }

        private byte[] RotateLeft() {
            player.RotateLeft();
            JsonResult jr = JsonResult.Create(0, null);
            return jr.ToBytes();
        }

        private byte[] RotateRight() {
            player.RotateRight();
            JsonResult jr = JsonResult.Create(0, null);
            return jr.ToBytes();
        }

        private byte[] PlaylistGet() {
            // Serialized as a typed object through JsonUtilities instead of JsonResult; Result 0
            // marks success.
            PlaylistGetResult result = new PlaylistGetResult() {
                CurrentIndex = player.PlayingList.CurrentIndex,
                Items = player.PlayingList.Items,
                Result = 0,
                Version = player.PlayingList.Version,
                ContentType = player.PlayingList.CurrentMediaType
            };
            return MilaRo.Common.JsonUtilities.GetJsonBytes<PlaylistGetResult>(result);
        }

        private byte[] PlaylistClear() {
            // The version is read after Clear so the reply carries the list's version once it has
            // been cleared.
            player.PlayingList.Clear();
            JsonResult jr = JsonResult.Create(0, null);
            jr["version"] = new JsonValue(player.PlayingList.Version);
            return jr.ToBytes();
        }

        private byte[] PlaylistInsert(IRequest request) {
            // The whole body is read as text and parsed as JSON into InsertArgs.
            StreamReader reader = new StreamReader(request.Body);
            string str = reader.ReadToEnd(); 
            InsertArgs arg = MilaRo.Common.JsonUtilities.ReadJson<InsertArgs>(str); 
            JsonResult jr;
            // The insert proceeds when the client's version equals the list's, or when the
            // requested content type differs from the current one whatever the version; otherwise
            // nothing changes and CHANGED is returned.
            if (player.PlayingList.Version.Equals(arg.Version)||player.PlayingList.CurrentMediaType!=arg.ContentType) {
                // A null or empty item list skips the insert but still replies success with the
                // current version.
                if (arg.Items != null && arg.Items.Count() > 0) {
                    // Items are copied into a new list so Insert receives its own array.
                    List<MediaItem> urls = new List<MediaItem>();
                    foreach (MediaItem item in arg.Items) {
                        urls.Add(item);
                    }
                    player.PlayingList.Insert(arg.ContentType, arg.IndexBefore, urls.ToArray());
                }
                 
                jr = JsonResult.Create(0, null);
                // Read after the insert so the reply reports the version that follows it.
                jr["version"] = new JsonValue(player.PlayingList.Version);
            } else {
                Logger.W(TAG, "PlaylistInsert Version Change");
                jr = JsonResult.Create(JsonResult.CHANGED, null);//version change
            }
            return jr.ToBytes();

        }

        private byte[] PlaylistDelete(IRequest request) {
            StreamReader reader = new StreamReader(request.Body);
            string str = reader.ReadToEnd();
            DeleteArgs arg = MilaRo.Common.JsonUtilities.ReadJson<DeleteArgs>(str);
            JsonResult jr;
            // Delete needs an exact version match; the indexes are passed to the list unchanged,
            // with no range check here.
            if (player.PlayingList.Version.Equals(arg.Version)) {
                //delete
                if (arg.Items != null && arg.Items.Count() > 0) {
                     
                    // Only reached with at least one index, so Delete is never called with an
                    // empty array.
                    player.PlayingList.Delete(arg.Items);
                }

                jr = JsonResult.Create(0, null);
                jr["version"] = new JsonValue(player.PlayingList.Version);
            } else {
                jr = JsonResult.Create(JsonResult.CHANGED, null);//version change
            }
            return jr.ToBytes();
        }


        private byte[] PlaylistMove(IRequest request) {
            StreamReader reader = new StreamReader(request.Body);
            string str = reader.ReadToEnd();
            MoveArgs args = MilaRo.Common.JsonUtilities.ReadJson<MoveArgs>(str);
            JsonResult jr;
            // Unlike insert and delete, an empty or missing index list is rejected with
            // INVALID_ARGUMENT before the version is compared.
            if (args.Items == null || args.Items.Count() <= 0) { 
                jr = JsonResult.Create(JsonResult.INVALID_ARGUMENT, null);
                return jr.ToBytes();
            } else if (player.PlayingList.Version.Equals(args.Version)) { 
                if (args.Items != null || args.Items.Count() > 0) { 
                    player.PlayingList.Move(args.IndexBefore, args.Items);
                }
                
                jr = JsonResult.Create(0, null);
                // Read after the move so the reply reports the version that follows it.
                jr["version"] = new JsonValue(player.PlayingList.Version);
            } else {
                // The move is skipped entirely when the client's version differs from the list's.
                jr = JsonResult.Create(JsonResult.CHANGED, null);//version change
            }
            return jr.ToBytes();
        }
    }

}
