/*
 * Keeps the renderer-side playlist and mirrors it into one of three players held by the wrapped
 * MediaRender, chosen by CurrentMediaType. Insert clears everything and switches the type if
 * needed. It then feeds every item to the matching player under the render's lock and stores the
 * items locally. Delete and Move edit only the local list. Each change stamps a new Version from
 * the clock. The CurrentIndex getter reads the active player rather than the local list, and gives
 * -1 whenever the render or the player library reports closed.
 */
using MilaRo.Common;
using MilaRo.Common.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
namespace MilaRo.Media
{
    /// <summary>
    /// 多媒体渲染播放列表
    /// 1. 容器分为三种类型：炫动音乐，视频，图片
    ///      成员函数CurrentMediaType 设定播放列表类型 
    /// 2. 当从本地发起新的播放列表时，
    ///     插入CurrentMediaType指定类型的播放器并生成新version
    /// </summary>
    public class PlayingList : IPlayingList
    {
        private const string TAG = "PLAYLIST";
        /// <summary>
        /// Local copy of the items. Delete, Move and the CurrentIndex setter work with its indices.
        /// </summary>
        List<MediaItem> playList = new List<MediaItem>();
        /// <summary>
        /// Holds the index the getter last read or the setter last clamped. The getter re-reads the
        /// player and overwrites it before returning it.
        /// </summary>
        int current = -1;

        MediaRender mediaRender;

        public PlayingList(MediaRender mediaRender)
        {
            this.mediaRender = mediaRender;
            Version = "";
            this.currentMediaType = "";
        }

        /// <summary>
        /// Local state is reset before the player is touched, so the list and Version are already
        /// updated even when the render is closed or the player throws.
        /// </summary>
        public void Clear()
        {
            if (Logger.IsD)
            {
                Logger.D(TAG, "Clear Call");
            }
            CurrentIndex = -1;
            playList.Clear();
            NewVersion();

            try
            {
                // A closed render or player is not called into; the method stops here.
                if (mediaRender.CurrentState == PlayState.Closed || mediaRender.getCyberLinkState() == PlayerSDKLib.CLPlayState.CLPS_CLOSED)
                {
                    return;
                }
                // Active playback is stopped first so the player is idle when its playlist is
                // emptied. A stopped render skips straight to the clear.
                if (mediaRender.CurrentState == PlayState.Playing || mediaRender.CurrentState == PlayState.Paused || mediaRender.CurrentState == PlayState.Buffering)
                {
                    mediaRender.Stop();
                }


                // Only the player of the current type is cleared. An empty or unknown type matches
                // no case and leaves all players as they are.
                switch (CurrentMediaType)
                {
                    case MediaType.Music:
                        mediaRender.audioPlayer.clearPlaylist();
                        break;
                    case MediaType.Photo:
                        mediaRender.photoPlayer.clearPlaylist();
                        break;
                    case MediaType.Video:
                        mediaRender.videoPlayer.clearPlaylist();
                        break;
                }
            }
            catch (Exception e)
            {
                // Player errors are logged and swallowed; the local reset above has already taken
                // effect.
                Logger.W(TAG, e);
            }
        }

        public MediaItem[] Items
        {
            get
            {
                // Returns a new array, so edits to the list made later do not show in an array
                // already handed out.
                return playList.ToArray();
            }
        }

        public int CurrentIndex
        {
            get
            {
                // The index comes from the player of the current type: with music active it is
                // audioPlayer.currentIndex, and with an empty type it is -1. Any exception while
                // asking also yields -1.
                try
                {
                    if (mediaRender.CurrentState == PlayState.Closed || mediaRender.getCyberLinkState() == PlayerSDKLib.CLPlayState.CLPS_CLOSED)
                    {
                        return -1;
                    }
                    else
                    {
                        if (CurrentMediaType == MediaType.Music)
                        {
                            current = mediaRender.audioPlayer.currentIndex;
                        }
                        else if (CurrentMediaType == MediaType.Video)
                        {
                            current = mediaRender.videoPlayer.currentIndex;
                        }
                        else if (CurrentMediaType == MediaType.Photo)
                        {
                            current = mediaRender.photoPlayer.currentIndex;
                        }
                        else
                        {
                            current = -1;
                        }
                        return current;

                    }
                }
                catch (Exception e)
                {
                    Logger.W(TAG, e);
                    return -1;
                }

            }
            // The setter only clamps the value into the local list's range and stores it; it does
            // not move the player. With 3 items, -5 gives 0, 7 gives 2 and 1 stays 1. With no
            // items, every value gives -1.
            set
            {
                if (value < 0)
                {
                    current = playList.Count > 0 ? 0 : -1;
                }
                else if (value >= playList.Count)
                {
                    current = playList.Count - 1;
                }
                else
                {
                    current = value;
                }
            }
        }



        /// <summary>
        /// Thumbnail path given to the audio player for remote music items, in place of the item's
        /// own ThumbnailUrl.
        /// </summary>
        static string defaultMusicThumbnail = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Thumbnail\Music.jpg");
        public void Insert(string mediaType, int indexBefore, MediaItem[] medias)
        {
            Logger.D(TAG, "-----------------------------------Inter Insert-------------------------------------");
            // Clear runs before the lock is taken. It stops and empties the current player and the
            // local list, so the items below replace the playlist instead of being added to it.
            Clear();
            lock (mediaRender.LockObj)
            {

                indexBefore = 0;
                // addBefore忽略，插入至第一位，从下标0开始播放。
                if (CurrentMediaType != mediaType)
                {
                    // The setter closes the old type's renderer and resets the render. The lock is
                    // re-entrant, so taking it again on this thread does not block.
                    lock (mediaRender.LockObj)
                    {
                        CurrentMediaType = mediaType;
                    }
                }
                if (indexBefore < 0)
                {
                    indexBefore = 0;
                }
                else if (indexBefore > playList.Count)
                {
                    indexBefore = playList.Count;
                }

                // 将列表内容刷新至媒体播放库
                try
                {
                    // Each branch empties that type's player, appends every item, then opens the
                    // playlist. A type outside the three constants feeds no player.
                    if (CurrentMediaType == MediaType.Music)
                    {
                        mediaRender.audioPlayer.clearPlaylist();
                        foreach (var item in medias)
                        {
                            // A URL starting with "http:" is added as a remote path and anything
                            // else as a local path. The check is case-sensitive, so "HTTP:" counts
                            // as local.
                            if (item.AbsoluteUrl.StartsWith("http:"))
                            {
                                // Null text fields are passed as empty strings. Remote music gets
                                // the default thumbnail, while local music keeps ThumbnailUrl.
                                mediaRender.audioPlayer.appendRemotePath(item.AbsoluteUrl, PlayerSDKLib.FILECONTAINER.FC_OTHER,
                                    item.Title ?? "", item.Artist ?? "", item.AlbumName ?? "", defaultMusicThumbnail, item.DeviceName ?? "");
                            }
                            else
                            {
                                mediaRender.audioPlayer.appendLocalPath(item.AbsoluteUrl, item.Title ?? "", item.Artist ?? "", item.AlbumName ?? "", item.ThumbnailUrl ?? "", item.DeviceName ?? "");

                            }
                            Logger.D(TAG, "Insert Music->" + item.AbsoluteUrl);
                        }
                        mediaRender.audioPlayer.openPlaylist();
                    }
                    else if (CurrentMediaType == MediaType.Video)
                    {
                        mediaRender.videoPlayer.clearPlaylist();
                        foreach (var item in medias)
                        {
                            if (item.AbsoluteUrl.StartsWith("http:"))
                            {
                                // Video and photo players take only the URL, device name and
                                // title; artist, album and thumbnail are not passed.
                                mediaRender.videoPlayer.appendRemotePath(item.AbsoluteUrl, PlayerSDKLib.FILECONTAINER.FC_OTHER, item.DeviceName ?? "", item.Title ?? "");
                            }
                            else
                            {
                                mediaRender.videoPlayer.appendLocalPath(item.AbsoluteUrl, item.DeviceName ?? "", item.Title ?? "");
                            }
                            Logger.D(TAG, "Insert Video->" + item.AbsoluteUrl);
                        }
                        mediaRender.videoPlayer.openPlaylist();
                    }
                    else if (CurrentMediaType == MediaType.Photo)
                    {
                        mediaRender.photoPlayer.clearPlaylist();
                        foreach (var item in medias)
                        {
                            if (item.AbsoluteUrl.StartsWith("http:"))
                            {
                                mediaRender.photoPlayer.appendRemotePath(item.AbsoluteUrl, item.DeviceName ?? "", item.Title ?? "");
                            }
                            else
                            {
                                mediaRender.photoPlayer.appendLocalPath(item.AbsoluteUrl, item.DeviceName ?? "", item.Title ?? "");
                            }
                            Logger.D(TAG, "Insert Photo->" + item.AbsoluteUrl);
                        }
                        mediaRender.photoPlayer.openPlaylist();
                    }

                }
                catch (Exception e)
                {
                    // A player failure is only logged. The items are still stored locally and a
                    // new Version is still issued below.
                    Logger.W(TAG, e);

                }

                // 插入
                System.Threading.Thread.CurrentThread.Join(1000);
                // Clear emptied the list and indexBefore is 0, so playList ends up holding medias
                // in the same order.
                playList.InsertRange(indexBefore, medias);
                // Version changes twice per Insert: once inside Clear and again here, after the
                // items are in place.
                NewVersion();
                Logger.D(TAG, "-----------------------------------Leave Insert-------------------------------------");

            }
        }

        public void Delete(int[] items)
        {
            // Indices are removed from highest to lowest so each removal leaves the pending lower
            // indices in place. For [1,3,1] on A B C D, index 3 removes D, then 1 removes B,
            // leaving A C.
            var indices = items.OrderByDescending(p => p).Distinct().ToArray();
            foreach (int index in indices)
            {
                // An out-of-range index is logged and skipped rather than failing the whole call.
                if (index < 0 || index >= playList.Count)
                {
                    Logger.W(TAG, "Delete: Wrong ID " + index + "\t PlaylistCount: " + playList.Count);
                    continue;
                }
                playList.RemoveAt(index);
            }
            // A new Version is stamped even if every index was rejected. Only the local list
            // changes; the players keep their loaded items.
            NewVersion();
        }
        /// <summary>
        /// Moves the listed items, in ascending index order, to sit before indexBefore. It then
        /// points CurrentIndex at wherever the previously current item ended up.
        /// </summary>
        public void Move(int indexBefore, int[] items)
        {
            MediaItem curItem = null;
            int currentIndex = CurrentIndex;
            // curItem stays null when the player index is 0, negative or past the end of the local
            // list.
            if (currentIndex != 0 && currentIndex > 0 && currentIndex < playList.Count)
            {
                curItem = playList[currentIndex];
            }
            if (indexBefore < 0)
            {
                indexBefore = 0;
            }
            else if (indexBefore > playList.Count)
            {
                indexBefore = playList.Count;
            }

            // Indices refer to the list before the move. Each item already moved from before the
            // target shifts the later ones before it left by one, which moved counts.
            int moved = 0;
            foreach (int id in items.OrderBy(p => p).Distinct())
            {
                if (id < 0 || id >= playList.Count)
                {
                    Logger.W(TAG, "Move: Wrong ID " + id + "\t PlaylistCount: " + playList.Count);
                    continue;
                }
                // For A B C D E with indexBefore 4 and items [0,2]: moving A gives B C D A E. C is
                // then read at 2-1=1, and moving it gives B D A C E, so both end up before E in
                // their original order.
                MediaItem item = playList[id < indexBefore ? id - moved : id];
                if (id < indexBefore)
                {
                    playList.RemoveAt(id - moved++);
                    playList.Insert(indexBefore - 1, item);
                }
                else
                {

                    // An item at or after the target keeps its original index, because each
                    // earlier insertion ahead of it matched a removal after it. indexBefore grows
                    // so the next item lands after this one; A B C D E with indexBefore 1 and
                    // items [3,4] gives A D E B C.
                    playList.RemoveAt(id);
                    playList.Insert(indexBefore++, item);
                }

            }
            // IndexOf gives -1 when curItem is null or gone, which the setter turns into 0 for a
            // non-empty list.
            CurrentIndex = playList.IndexOf(curItem);
            NewVersion();
        }

        private string currentMediaType;
        public string CurrentMediaType
        {
            get { return currentMediaType; }
            set
            {
                // Changing to a non-empty type closes the renderer for the old type and resets the
                // render before the new type is stored. Changing to null or an empty string only
                // stores it.
                if (currentMediaType != value)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        mediaRender.Closed(currentMediaType);
                        mediaRender.ResetRender();
                    }
                    currentMediaType = value;
                }
            }
        }

        public string Version { get; set; }

        protected void NewVersion()
        {

            // The time of day in milliseconds as text, for example about "36000000" at 10:00 plus
            // any fraction of a millisecond. The count restarts from zero each midnight.
            Version = System.DateTime.Now.TimeOfDay.TotalMilliseconds.ToString();
        }

    }
}
