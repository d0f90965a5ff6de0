/*
 * Receives notifications from the native players and turns them into changes on the owning
 * MediaRender. Position, mute and volume notices only raise CallbackChanged, which MediaRender
 * re-raises as its StatusChanged event. State notices update CurrentState, and next/previous
 * notices move the playlist index. Playback errors call Next, and player closures call
 * ResetRender. One instance is registered with all three players, so a handler that must know
 * which medium a notice concerns works it out itself, as onPlayerClosed does by comparing the
 * closed module with the playlist's current media type.
 */
using System;
using PlayerSDKLib;
using System.Runtime.InteropServices;
using MilaRo.Common.Diagnostics;
namespace MilaRo.Media
{
    [ComVisible(true)]
    public class CLCallback : Callback, ICallback
    {
        #region
        const string TAG = "CLCallback";
        public event Action CallbackChanged;
        /// <summary>
        /// The render whose state, playlist and lock these callbacks change; it is set once in the
        /// constructor.
        /// </summary>
        private MediaRender mediaRender;
        #endregion
        #region
        public CLCallback(MediaRender mediaRender)
        {
            this.mediaRender = mediaRender;
        }
        #endregion
        #region
        /// <summary>
        /// lTime is not used; any position change just raises CallbackChanged, so listeners re-read
        /// Position from the render.
        /// </summary>
        public void onPlayingPositionChanged(int lTime)
        {
            RaiseCallbackChangedEvent();
        }
        //获取视频播放状态
        public void onPlayingStateChanged(CLPlayState lState)
        {
            // Only playing, pausing and stopping map to a render state. Closing, opening and
            // unknown leave CurrentState as it was, and no case here raises CallbackChanged.
            switch (lState)
            {
                case CLPlayState.CLPlayStatePlaying:
                    mediaRender.CurrentState = PlayState.Playing;
                    break;
                case CLPlayState.CLPlayStatePausing:
                    mediaRender.CurrentState = PlayState.Paused;
                    break;
                case CLPlayState.CLPlayStateStopping:
                    mediaRender.CurrentState = PlayState.Stopped;
                    break;
                case CLPlayState.CLPlayStateClose:
                case CLPlayState.CLPlayStateOpening:
                case CLPlayState.CLPlayStateUnknow:
                    break;
                default:
                    break;

            }
        }

        public void onMuteChanged(bool bMute)
        {
            RaiseCallbackChangedEvent();
        }
        public void onVolumeChanged(int lVolume)
        {
            RaiseCallbackChangedEvent();
        }
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void RaiseCallbackChangedEvent()
        {
            if (CallbackChanged != null)
            {
                CallbackChanged();
            }
        }
        public void onMediaOpened()
        {
        }
        public void onNextMedia()
        {
            // Copies a move the player made onto the render's playlist index, so CurrentIndex
            // stays in step with what is playing.
            mediaRender.PlayingList.CurrentIndex += 1;//++
        }
        public void onPreviousMedia()
        {
            mediaRender.PlayingList.CurrentIndex -= 1;//--
        }
        /// <summary>
        /// 视频播放器，这当播放地址出现错误时执行的动作，自动播放下一项
        /// </summary>
        public void onPlaybackError()
        {
            // With one item or an empty list nothing happens, so a failing single item is not
            // retried. With more items, Next asks the current player to advance, unless the render
            // is already closed.
            if (mediaRender.PlayingList.Items.Length > 1)
            {
                mediaRender.Next();//下一个
            }
        }
        public void onPlayerClosed(CLPlayerModule lModule)
        {
            switch (lModule)
            {
                case CLPlayerModule.CLPlayerModuleMusic:
                    // Taken so this reset check runs under the render's shared lock; ResetRender
                    // also locks the render instance itself through its Synchronized attribute.
                    lock (mediaRender.LockObj)
                    {
                        try
                        {
                            // Resets only when the closed module is the one now in use, so a music
                            // close arriving after a switch to video leaves the video playlist
                            // intact.
                            if (mediaRender.PlayingList.CurrentMediaType == MediaType.Music)
                            {
                                mediaRender.ResetRender();//重置媒体状态
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are logged and not rethrown.
                            Logger.E(TAG, ex);
                        }
                    }
                    break;
                case CLPlayerModule.CLPlayerModulePhoto:
                    lock (mediaRender.LockObj)
                    {
                        try
                        {
                            if (mediaRender.PlayingList.CurrentMediaType == MediaType.Photo)
                            {
                                mediaRender.ResetRender();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.E(TAG, ex);
                        }
                    }
                    break;
                case CLPlayerModule.CLPlayerModuleVideo:
                    lock (mediaRender.LockObj)
                    {
                        try
                        {
                            if (mediaRender.PlayingList.CurrentMediaType == MediaType.Video)
                            {
                                mediaRender.ResetRender();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.E(TAG, ex);
                        }
                    }
                    break;
                case CLPlayerModule.CLPlayerModuleUnknow:
                    break;
                default:
                    break;

            }
        }
        #endregion
    }
}
