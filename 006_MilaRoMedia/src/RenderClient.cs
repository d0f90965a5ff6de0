/*
 * Client for a remote media renderer. Each control call or property setter sends one request
 * through ClientBase and throws ServiceInvocationFailedException on a non-zero Result. State comes
 * back by polling: StartListen runs a loop that calls UpdateRender about once a second and copies
 * state, position, duration, volume, mute and error into local fields. When the reported
 * playlist_version differs from the local Version, UpdatePlaylist fetches the full list and hands
 * it to the PlaylistClient in PlayingList. That fetch also runs once from the constructor on a
 * background task. It is synchronized because that task and the listen loop can both call it.
 */
using MilaRo.Common;
using MilaRo.Common.Diagnostics;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading;
using MilaRo.DeviceServer;

namespace MilaRo.Media
{
    public class RenderClient : ClientBase, IMediaRender
    {
        private const string TAG = "RenderClient";
        public string ServiceUrl { get; private set; }

        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Timeout for the control and status requests that pass one. Seek, Volume, Mute, Closed
        /// and the rotations call Req without it.
        /// </summary>
        private int timeout = 10;

        public RenderClient(string serverUrl, string token, string deviceId)
            : base(serverUrl, token, deviceId)
        {
            this.ServiceUrl = serverUrl;
            this._token = token;
            // The playlist client is built without the device id.
            this.PlayingList = new PlaylistClient(serverUrl, token);

            IsListenning = false;
            this.CurrentState = PlayState.Closed;
            // The first playlist fetch runs on a background task, so the constructor returns
            // before the list arrives and Items can be empty at first.
            Task.Factory.StartNew(UpdatePlaylist);
        }

        public void Play(int startIndex)
        {
            // The start index goes in the query string, for example index=2.
            var reqUri = CreateUrl("{0}?index={1}", CmdConst.Render.Play, startIndex);
            var result = Req(reqUri, timeout);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }
        }

        public void Pause()
        {
            var reqUri = CreateUrl("{0}", CmdConst.Render.Pause);
            var result = Req(reqUri, timeout);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }
        }

        public void Resume()
        {
            var reqUri = CreateUrl("{0}", CmdConst.Render.Resume);
            var result = Req(reqUri, timeout);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }
        }


        public void Stop()
        {
            var reqUri = CreateUrl("{0}", CmdConst.Render.Stop);
            var result = Req(reqUri, timeout);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }
        }

        public void Next()
        {
            var reqUri = CreateUrl("{0}", CmdConst.Render.Next);
            var result = Req(reqUri, timeout);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }
        }


        public void Prev()
        {
            var reqUri = CreateUrl("{0}", CmdConst.Render.Prev);
            var result = Req(reqUri, timeout);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }
        }


        public bool IsListenning
        {
            get;
            set;
        }

        public void StartListen()
        {
            if (!IsListenning)
            {
                IsListenning = true;
                // A new token source on each start means a stopped loop stays stopped while a new
                // one begins. A second call while already listening does nothing.
                listenToken = new CancellationTokenSource();
                Task.Factory.StartNew(DoListen, listenToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current);
            }
        }

        public void StopListen()
        {
            if (IsListenning)
            {
                IsListenning = false;
                // Cancelling only ends the loop at its next check, so a status request in flight
                // and the following one-second wait still finish.
                listenToken.Cancel();
            }
        }

        public void DoListen()
        {
            while (!listenToken.IsCancellationRequested)
            {
                UpdateRender();
                // Join on the running thread returns after the timeout, so this is a one-second
                // pause between polls.
                Thread.CurrentThread.Join(1000);
            }
        }


        CancellationTokenSource listenToken;

        public void UpdateRender()
        {
            // Errors of any kind are logged and swallowed so the listen loop keeps polling.
            try
            {
                var result = Req(CreateUrl("{0}", CmdConst.Render.Status), timeout);
                if (result.Result == 0)
                {
                    string state = result.GetString("state");
                    switch (state)
                    {
                        case "buffering":
                            CurrentState = PlayState.Buffering;
                            break;
                        case "paused":
                            CurrentState = PlayState.Paused;
                            break;
                        case "playing":
                            CurrentState = PlayState.Playing;
                            break;
                        case "stopped":
                            CurrentState = PlayState.Stopped;
                            break;
                        case "closed":
                            CurrentState = PlayState.Closed;
                            break;
                        // An unrecognized state string leaves CurrentState as it was.
                        default:
                            break;
                    }
                    // A closed renderer zeroes index, duration and position and skips the playlist
                    // version check.
                    if (CurrentState == PlayState.Closed)
                    {
                        PlayingList.CurrentIndex = -1;
                        Duration = 0;
                        position = 0;
                    }   
                   else
                    {
                        // 远程播放进度同步至本地
                        PlayingList.CurrentIndex = Convert.ToInt32(result.GetInt("current_index"));
                        Duration = result.GetInt("duration");
                        position = result.GetInt("position");
                        // A missing remote version becomes empty. Equals with a null local Version
                        // is false, so a null local Version always counts as out of date.
                        string versionOfRemote = result.GetString("playlist_version") ?? string.Empty;
                        bool IsPlayListDirty = !versionOfRemote.Equals(PlayingList.Version,StringComparison.InvariantCultureIgnoreCase);
                        if (IsPlayListDirty)
                        {
                            // The half-second sleep runs on the listen thread before the fetch, so
                            // it also delays the next poll.
                            System.Threading.Thread.Sleep(500);
                            UpdatePlaylist();

                        }
                    }
                    // Error, mute and volume are read even when closed. Any non-zero mute value
                    // counts as muted.
                    this.ErrorCode = Convert.ToInt32(result.GetInt("last_error"));
                    isMute = Convert.ToBoolean(result.GetInt("mute"));
                    volume = Convert.ToInt32(result.GetInt("volume"));
                }
                else
                {
                    MilaRo.Common.Diagnostics.Logger.W(TAG, "Failed to get remote player status, the result is " + result.Result);
                    // Only UNKNOWN_ERROR triggers a device check. If the device is missing or
                    // offline, the render is marked closed and listening stops; other failures are
                    // just logged.
                    if (result.Result == JsonResult.UNKNOWN_ERROR)
                    {
                   
                        Device device = DeviceServer.DeviceServer.Instance.GetDevice(_deviceId, false);
                        if(device == null||device.Info.Status == DEVICE_STATUS.OFFLINE){
                            this.CurrentState = PlayState.Closed;
                            this.StopListen();
                        }
                      
                    }
                }
            }
            catch (Exception e)
            {
                MilaRo.Common.Diagnostics.Logger.W(TAG, e);
            }
        }

        // shared by multiple threads, Core Method
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void UpdatePlaylist()
        {
            // A null reply leaves the mirror unchanged.
            var playlist = GetRemotePlaylist();
            if (playlist == null)
            {
                return;
            }

            // The cast holds because the constructor sets PlayingList to a PlaylistClient and the
            // setter is private.
            if (playlist.Result == 0)
            {
                ((PlaylistClient)(this.PlayingList)).UpdateSelf(playlist);
            }
            else
            {
                MilaRo.Common.Diagnostics.Logger.W(TAG, "Failed to get remote playlist, the result is " + playlist.Result);
            }
        }

        public PlaylistGetResult GetRemotePlaylist()
        {
            var reqUri = CreateUrl("{0}/{1}", CmdConst.Render.Playlist, CmdConst.Playlist.Get);
            if (Logger.IsD)
            {
                Logger.D(TAG, "GetRemotePlaylist/ reqUri = " + reqUri);
            }
            // Http.JsonCall is used instead of Req, so the reply is deserialized straight into
            // PlaylistGetResult.
            return Http.JsonCall<PlaylistGetResult>(reqUri, timeout);

        }


        public event StatusChangedHandler StatusChanged;
        public PlayState CurrentState
        {
            get;
            private set;
        }

        public IPlayingList PlayingList
        {
            get;
            private set;
        }

        public long Duration
        {
            get;
            private set;
        }


        public long Position
        {
            get
            {
                return position;
            }
            // The getter returns the polled value and the setter only sends a seek, so Position
            // shows the new value only after a later UpdateRender.
            set
            {
                var reqUri = CreateUrl("{0}?value={1}", CmdConst.Render.Seek, value);
                var result = Req(reqUri);
                if (result.Result != 0)
                {
                    throw new ServiceInvocationFailedException(result);
                }
            }
        }

        public int ErrorCode
        {
            get;
            private set;
        }

        private long position = 0;
        private int volume = 0;
        private bool isMute = false;

        public int Volume
        {
            get
            {
                return volume;
            }
            // As with Position, the cached volume changes only when the next poll reads it back.
            set
            {
                var reqUri = CreateUrl("{0}?value={1}", CmdConst.Render.Volume, value);
                var result = Req(reqUri);
                if (result.Result != 0)
                {
                    throw new ServiceInvocationFailedException(result);
                }
            }
        }



        public bool Mute
        {
            get
            {
                return isMute;
            }
            set
            {
                // Mute is sent as value=1 or value=0. isMute is updated only by polling.
                var reqUri = CreateUrl("{0}?value={1}", CmdConst.Render.Mute, value ? "1" : "0");
                var result = Req(reqUri);
                if (result.Result != 0)
                {
                    throw new ServiceInvocationFailedException(result);
                }
            }
        }

        protected virtual void RaiseStatusChangedEvent()
        {
            if (this.StatusChanged != null)
            {
                // Passes the state, the polled position and the playlist's current index to
                // subscribers.
                this.StatusChanged(CurrentState, this.Position, this.PlayingList.CurrentIndex);
            }
        }


        public void Closed()
        {
            // Asks the remote renderer to close. The local CurrentState changes only when a later
            // poll reports closed.
            var reqUri = CreateUrl("{0}", CmdConst.Render.Closed);
            var result = Req(reqUri);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }
        }


        public void RotateLeft()
        {
            var reqUri = CreateUrl("{0}", CmdConst.Render.RotateLeft);
            var result = Req(reqUri);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }
        }

        public void RotateRight()
        {
            var reqUri = CreateUrl("{0}", CmdConst.Render.RotateRight);
            var result = Req(reqUri);
            if (result.Result != 0)
            {
                throw new ServiceInvocationFailedException(result);
            }
        }
    }
}
