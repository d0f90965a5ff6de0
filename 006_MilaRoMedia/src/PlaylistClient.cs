/*
 * Client for a remote renderer's playlist. Insert, Delete, Move and Clear each send one request
 * built with ClientBase helpers, and a non-zero Result in the reply is thrown as
 * ServiceInvocationFailedException. Each edit carries the Version last received. Apart from Clear
 * resetting CurrentIndex, these calls leave the local Items, Version and CurrentMediaType alone.
 * Those are replaced only when UpdateSelf is given a fetched PlaylistGetResult, which RenderClient
 * does after polling. MediaType lists the three accepted content-type strings.
 */
using MilaRo.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaRo.Media
{
    public class PlaylistClient : ClientBase, IPlayingList
    {
        private const string TAG = "PLAYLISTClient";
        public string ServiceUrl { get; private set; }
        /// <summary>
        /// Timeout passed to every request this client makes.
        /// </summary>
        private int timeout = 60;
        private string _token = null;
        public PlaylistClient(string serverUrl, string token, string deviceId = null)
            : base(serverUrl, token, deviceId)
        {
            _token = token;
            this.ServiceUrl = serverUrl;

        }

        /// <summary>
        /// Mirror of the remote list. Items and UpdateSelf both lock on it, so a reader never sees
        /// a half-replaced list.
        /// </summary>
        List<MediaItem> playList = new List<MediaItem>();
        
        public MediaItem[] Items
        {
            get { lock (playList) { return playList.ToArray(); } }
        }

        public void Delete(int[] ids)
        {
            JsonObject json = new JsonObject();
            // The last received Version goes with each edit; null is sent as an empty string.
            json["version"] = new JsonValue(Version ?? "");
            JsonArray idArray = new JsonArray();
            foreach (var id in ids)
            {
                idArray.Add(new JsonValue(id));
            }
            json["items"] = idArray;
            // Indices are sent as given, with no sorting, de-duplication or range check.
            string reqUri = CreateUrl("{0}/{1}", CmdConst.Render.Playlist, CmdConst.Playlist.Delete);
            var result = PostReq(reqUri, json, timeout);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }
        }


        public void Move(int indexBefore, int[] items)
        {
            JsonObject json = new JsonObject();
            json["version"] = new JsonValue(Version ?? "");
            json["index_before"] = new JsonValue(indexBefore);

            JsonArray idArray = new JsonArray();
            foreach (var item in items)
            {
                idArray.Add(new JsonValue(item));
            }
            json["items"] = idArray;
            string reqUri = CreateUrl("{0}/{1}", CmdConst.Render.Playlist, CmdConst.Playlist.Move);
            var result = PostReq(reqUri, json, timeout);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }
        }



        /// <summary>
        /// 播放列表清空,播放停止
        /// </summary>
        public void Clear()
        {
            // CurrentIndex is reset locally before the request, so it is -1 even when the request
            // then fails.
            CurrentIndex = -1;
            string reqUri = CreateUrl("{0}/{1}", CmdConst.Render.Playlist, CmdConst.Playlist.Clear);
            var result = Req(reqUri, timeout);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }
        }
        private int current = -1;
        public int CurrentIndex
        {
            get { return current; }
            set { current = value; }
        }


        public void Insert(string mediaType, int indexBefore, MediaItem[] medias)
        {
            // The type must equal one of the three MediaType constants exactly. "Music", null or
            // blank throws NotSupportedException before any request is sent.
            bool IsMediaTypeSupported = !string.IsNullOrWhiteSpace(mediaType) && MediaType.SupportTypes.Contains(mediaType);
            if (!IsMediaTypeSupported)
            {
                throw new NotSupportedException();
            }

            var json = new JsonObject();
            json["version"] = new JsonValue(Version ?? "");
            json["index_before"] = new JsonValue(indexBefore);
            json["content_type"] = new JsonValue(mediaType);
            var items = new JsonArray();

            foreach (var item in medias)
            {
                JsonObject jobj = new JsonObject();
                // absolute_url and title are always written. The other fields are left out when
                // they are zero or empty.
                jobj["absolute_url"] = new JsonValue(item.AbsoluteUrl);
                jobj["title"] = new JsonValue(item.Title);
                if (item.Duration > 0)
                {
                    jobj["duration"] = new JsonValue(item.Duration);
                }
                if (item.Size > 0)
                {
                    jobj["size"] = new JsonValue(item.Size);
                }
                if (!string.IsNullOrEmpty(item.ThumbnailUrl))
                {
                    jobj["thumbnail_url"] = new JsonValue(item.ThumbnailUrl);
                }
                if (!string.IsNullOrEmpty(item.Artist))
                {
                    jobj["artist"] = new JsonValue(item.Artist);
                }
                if (!string.IsNullOrEmpty(item.AlbumName))
                {
                    jobj["album_name"] = new JsonValue(item.AlbumName);
                }
                if (!string.IsNullOrEmpty(item.DeviceName))
                {
                    jobj["device_name"] = new JsonValue(item.DeviceName);
                }
                items.Add(jobj);
            }

            json["items"] = items;

            string reqUri = CreateUrl("{0}/{1}", CmdConst.Render.Playlist, CmdConst.Playlist.Insert);
            var result = PostReq(reqUri, json, timeout);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }

        }

        /// <summary>
        /// Replaces the whole mirror with a fetched playlist in one locked step. newlist.Items must
        /// not be null, or the foreach throws after the list has already been cleared.
        /// </summary>
        public void UpdateSelf(PlaylistGetResult newlist)
        {
            lock (playList)
            {
                CurrentIndex = newlist.CurrentIndex;
                playList.Clear();
                foreach (var item in newlist.Items)
                {
                    playList.Add(item);
                }
                this.Version = newlist.Version;
                this.CurrentMediaType = newlist.ContentType;
            }
        }

        public string CurrentMediaType { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Changed can only be raised by this class, and RaiseChangedEvent is where the shown code
        /// does so.
        /// </summary>
        public event Action Changed;

        protected virtual void RaiseChangedEvent()
        {
            if (this.Changed != null)
            {
                this.Changed();
            }
        }


    }

    public class MediaType
    {
        public const string Music = "music";

        public const string Photo = "photo";

        public const string Video = "video";

        public static string[] SupportTypes
        {
            // A new array is built on each read, so a caller that changes the returned array does
            // not change the accepted set.
            get { return new string[] { Music, Photo, Video }; }
        }

    }
}
