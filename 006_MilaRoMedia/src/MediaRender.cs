/*
 * Puts one front end over three native players (video, music, photo) and sends each command to the
 * player that matches the playlist's current media type. The constructor creates the players and
 * the playlist, registers one CLCallback with all three players, and sets the state to Stopped.
 * From then on the callback updates CurrentState and triggers StatusChanged, which reports state,
 * position and playlist index. Most commands first check CurrentState and the native state from
 * getCyberLinkState, and return early or yield 0/false when nothing usable is open. ResetRender,
 * reached through Closed or a player-closed callback, empties the playlist and marks the render
 * Closed. On process exit, any remaining player processes are killed by name.
 */
using System;
using System.Linq;
using PlayerSDKLib;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using MilaRo.Common.Diagnostics;
namespace MilaRo.Media
{
	public class MediaRender:IMediaRender
	{
		#region 变量定义
		const string TAG = "MEDIARENDER";
		public event StatusChangedHandler StatusChanged;

		/// <summary>
		/// Public, so callers can reach a player directly; the render's own members choose among
		/// these by the playlist's CurrentMediaType.
		/// </summary>
		public IVideoPlayer videoPlayer;
		public IMusicPlayer audioPlayer;
		public IPhotoPlayer photoPlayer;

		private CLCallback callback;
		private PlayState currentState;

		private IPlayingList playingList;

		/// <summary>
		/// Assigned both by Instance and by every constructor call, so Instance returns the last
		/// MediaRender built.
		/// </summary>
		private static IMediaRender _instance;
        /// <summary>
        /// Shared lock that CLCallback.onPlayerClosed takes around its check-and-reset.
        /// </summary>
        public object LockObj=new object();
		  
        #endregion
        #region 构造函数
		public MediaRender()
		{
            //通过创建播放器
			videoPlayer = new VideoPlayerClass();
			audioPlayer = new MusicPlayerClass();
			photoPlayer = new PhotoPlayerClass();

			playingList = new PlayingList(this);

            //设置播放回调
			callback = new CLCallback(this);
            // Position, mute and volume notices arrive here and are re-raised as StatusChanged.
            callback.CallbackChanged+= new Action(iCallback_CallbackChanged);
			videoPlayer.setCallback(callback);
			audioPlayer.setCallback(callback);
			photoPlayer.setCallback(callback);

			// Starts as Stopped, so Pause, Stop and the rotations return early until Play sets
			// Playing.
			CurrentState = PlayState.Stopped;
			_instance = this;

			//AppDomain.CurrentDomain是应用程序域
			AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
		}
        #endregion
        #region 实现
		/// <summary>
		/// Kills every process named VideoPlayer, MusicPlayer or PhotoPlayer. Each kill has its own
		/// empty catch, so one failure (for example, a process that already exited) does not stop
		/// the rest. Each lookup is wrapped as well, so a failure in one group does not skip the
		/// others.
		/// </summary>
		private void CurrentDomain_ProcessExit(object sender, EventArgs e)
		{
			//强制删除三个进程
            try
            {
                Process[] videoPlayers = Process.GetProcessesByName("VideoPlayer");
                foreach (Process tmpProcess in videoPlayers)
                {
                    try
                    {
                        tmpProcess.Kill(); 
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            try
            {
                Process[] audioPlayers = Process.GetProcessesByName("MusicPlayer");
                foreach (Process tmpProcess in audioPlayers)
                {
                    try
                    {
                        tmpProcess.Kill();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            try
            {
                Process[] photoPlayers = Process.GetProcessesByName("PhotoPlayer");
                foreach (Process tmpProcess in photoPlayers)
                {
                    try
                    {
                        tmpProcess.Kill(); 
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
		}

		/// <summary>
		/// Reads Position, which queries the native player when media is active, so handlers see a
		/// live value; Position is 0 when stopped, closed or unknown.
		/// </summary>
		protected virtual void RaiseStatusChangedEvent()
		{
			if (StatusChanged != null)
			{
				StatusChanged(CurrentState, Position, PlayingList.CurrentIndex);
			}
		}

		 

		void iCallback_CallbackChanged()
		{
			RaiseStatusChangedEvent();
		}
        #endregion
        #region
		/// <summary>
		/// Creates a render only when none exists yet, then keeps returning that one.
		/// </summary>
		public static IMediaRender Instance()
		{
			if (_instance == null)
			{
				_instance = new MediaRender();
			}
			return _instance;
		}

        /// <summary>
        /// 获取当前播放器状态
        /// </summary>
        /// <returns></returns>
		public CLPlayState getCyberLinkState()
		{
			// Returns the native state of the player that matches the current media type. It
			// returns Unknown for any other type, or when the player call throws. The guards in
			// Pause, Stop, Next, Prev and the properties treat Unknown as nothing to act on.
			try
			{
                //通过当前的媒体类型，返回对应的播放状态
				if (PlayingList.CurrentMediaType == MediaType.Video)
				{
					return videoPlayer.playState;
				}
				else if (PlayingList.CurrentMediaType == MediaType.Music)
				{
					return audioPlayer.playState;
				}
				else if (PlayingList.CurrentMediaType == MediaType.Photo)
				{
					return photoPlayer.playState;
				}
				else
				{
					return CLPlayState.CLPlayStateUnknow;
				}
			}
			catch (Exception ex)
			{
				Logger.W(TAG, ex);
				return CLPlayState.CLPlayStateUnknow;
			}

		}

		public void Play(int startIndex)
		{
			try
			{
				if (Logger.IsD)
				{
					Logger.D(TAG, "Play startIndex = " + startIndex);
				}

				// Negative indices are clamped, e.g. Play(-3) starts at index 0. The index is set
				// before play is called, so the playlist already points at the chosen item.
				if (startIndex < 0)
				{
					startIndex = 0;
				}
				PlayingList.CurrentIndex = startIndex;

                //通过媒体类型播放
				if (PlayingList.CurrentMediaType == MediaType.Video)
				{
					// A player that reports Unknown is not called; CurrentState is still set to
					// Playing below.
					if (videoPlayer.playState != CLPlayState.CLPlayStateUnknow)
					{
						videoPlayer.play();
					}

					if (Logger.IsD)
					{
						Logger.D(TAG, "Video Play!");
					}
				}
				else if (PlayingList.CurrentMediaType == MediaType.Music)
				{
					if (audioPlayer.playState != CLPlayState.CLPlayStateUnknow)
					{
						audioPlayer.play();
					}

					if (Logger.IsD)
					{
						Logger.D(TAG, "Music Play!");
					}
				}
				else if (PlayingList.CurrentMediaType == MediaType.Photo)
				{
					if (photoPlayer.playState != CLPlayState.CLPlayStateUnknow)
					{
						photoPlayer.play();
					}

					if (Logger.IsD)
					{
						Logger.D(TAG, "Photo Play!");
					}
				}
				// Skips the write when the state is already Playing.
				if (CurrentState == PlayState.Playing)
				{
					return;
				}
				CurrentState = PlayState.Playing;
			}
			catch (Exception ex)
			{
				Logger.W(TAG, ex);
			}
		}

		public void Pause()
		{
			// Returns early when there is nothing to pause: closed, stopped, never set, or the
			// native player reports Unknown.
			if (CurrentState == PlayState.Closed || CurrentState == PlayState.Stopped || CurrentState == PlayState.None || getCyberLinkState() == CLPlayState.CLPlayStateUnknow)
			{
				return;
			}
			try
			{
				if (PlayingList.CurrentMediaType == MediaType.Video)
				{
					videoPlayer.pause();
					if (Logger.IsD)
					{
						Logger.D(TAG, "Video Pause!");
					}
				}
				else if (PlayingList.CurrentMediaType == MediaType.Music)
				{
					audioPlayer.pause();
					if (Logger.IsD)
					{
						Logger.D(TAG, "Music Pause!");
					}
				}
				else if (PlayingList.CurrentMediaType == MediaType.Photo)
				{
					photoPlayer.pause();
					if (Logger.IsD)
					{
						Logger.D(TAG, "Photo Pause!");
					}
				}

			}
			catch (Exception ex)
			{
				Logger.W(TAG, ex);
			}
		}

		public void Resume()
		{
			// Unlike Pause and Stop, this guard allows Stopped, so Resume restarts a stopped
			// player through play().
			if (CurrentState == PlayState.Closed || CurrentState == PlayState.None || getCyberLinkState() == CLPlayState.CLPlayStateUnknow)
			{
				return;
			}
			try
			{
				switch (PlayingList.CurrentMediaType)
				{
					case MediaType.Video:
						if (videoPlayer != null)
							videoPlayer.play();
						break;
					case MediaType.Music:
						if (audioPlayer != null)
							audioPlayer.play();
						break;
					case MediaType.Photo:
						if (photoPlayer != null)
							photoPlayer.play();
						break;
					default:
						break;
				}


			}
			catch (Exception ex)
			{
				Logger.W(TAG, ex);
			}
		}

        /// <summary>
        /// 停止播放
        /// </summary>
		public void Stop()
		{
            // 播放器状态检查
			if (CurrentState == PlayState.Closed || CurrentState == PlayState.Stopped || CurrentState == PlayState.None || getCyberLinkState() == CLPlayState.CLPlayStateUnknow)
			{
				return;
			}
			// Stop leaves CurrentState alone; it changes only when the player reports
			// CLPlayStateStopping through CLCallback.
			try
			{
                //通过媒体类型断开
				switch (PlayingList.CurrentMediaType)
				{
					case MediaType.Video:
						if (videoPlayer != null)
							videoPlayer.stop();
						break;
					case MediaType.Music:
						if (audioPlayer != null)
							audioPlayer.stop();
						break;
					case MediaType.Photo:
						if (photoPlayer != null)
							photoPlayer.stop();
						break;
					default:
						break;

				}

				if (Logger.IsD)
				{
					Logger.D(TAG, PlayingList.CurrentMediaType + " Stop!");
				}

			}
			catch (Exception ex)
			{
				Logger.W(TAG, ex);
			}
		}

		public void Closed()
		{
			// The player must be closed before ResetRender, because ResetRender clears the
			// CurrentMediaType that selects which player to close.
			Closed(PlayingList.CurrentMediaType);
            //关闭时播放队列清空
			ResetRender();
		}

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="type"></param>
		public void Closed(string type)
		{
			try
			{
                //检查对应的播放器状态
				switch (type)
				{
					case MediaType.Video:
						if (videoPlayer.playState != CLPlayState.CLPlayStateUnknow)
						{
                            if (Logger.IsD)
                            {
                                Logger.D(TAG, "Video Closed!");
                            }
							videoPlayer.closePlayer();
						}
						break;
					case MediaType.Music:
						if (audioPlayer.playState != CLPlayState.CLPlayStateUnknow)
						{
							if (Logger.IsD)
							{
								Logger.D(TAG, "Video Closed!");
							}
							audioPlayer.closePlayer();
						}
						break;
					case MediaType.Photo:
						if (photoPlayer.playState != CLPlayState.CLPlayStateUnknow)
						{
							if (Logger.IsD)
							{
								Logger.D(TAG, "Video Closed!");
							}
							photoPlayer.closePlayer();
						}
						break;
					default:
						break;
				}
			}
			catch (Exception ex)
			{
				Logger.W(TAG, ex);
			}
			finally
			{
				// Joining the current thread cannot complete, so this blocks for the full 1000 ms
				// after every close attempt, including failed ones.
				Thread.CurrentThread.Join(1000);
			}
		}

        /// <summary>
        /// 重置播放队列
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
		public void ResetRender()
		{
			PlayingList.CurrentMediaType = "";
			PlayingList.Clear();
			CurrentState = PlayState.Closed;
		}

        /// <summary>
        /// 下一项
        /// </summary>
		public void Next()
		{
			// Stopped is allowed here, unlike in Pause. The player picks the next item and reports
			// it back through onNextMedia, which moves CurrentIndex.
			if (CurrentState == PlayState.Closed || CurrentState == PlayState.None || getCyberLinkState() == CLPlayState.CLPlayStateUnknow)
			{
				return;
			}
			try
			{
                //通过媒体类型执行下一项操作
				if (PlayingList.CurrentMediaType == MediaType.Video)
				{
					videoPlayer.next();
				}
				else if (PlayingList.CurrentMediaType == MediaType.Music)
				{
					audioPlayer.next();
				}
				else if (PlayingList.CurrentMediaType == MediaType.Photo)
				{
					photoPlayer.next();
				}
				if (Logger.IsD)
				{
					Logger.D(TAG, "Next PlayList!");
				}
			}
			catch (Exception ex)
			{
				Logger.W(TAG, ex);
			}
		}

		public void Prev()
		{
			if (CurrentState == PlayState.Closed || CurrentState == PlayState.None || getCyberLinkState() == CLPlayState.CLPlayStateUnknow)
			{
				return;
			}
			try
			{
				if (PlayingList.CurrentMediaType == MediaType.Video)
				{
					videoPlayer.previous();
				}
				else if (PlayingList.CurrentMediaType == MediaType.Music)
				{
					audioPlayer.previous();
				}
				else if (PlayingList.CurrentMediaType == MediaType.Photo)
				{
					photoPlayer.previous();
				}
				if (Logger.IsD)
				{
					Logger.D(TAG, "Prev PlayList!");
				}
			}
			catch (Exception ex)
			{
				Logger.W(TAG, ex);
			}
		}

		public void RotateLeft()
		{
			// Rotation applies to photos only; other media types pass the guard and do nothing.
			if (CurrentState == PlayState.Closed || CurrentState == PlayState.Stopped || CurrentState == PlayState.None || getCyberLinkState() == CLPlayState.CLPlayStateUnknow)
			{
				return;
			}
			try
			{
				if (PlayingList.CurrentMediaType == MediaType.Photo)
				{
					photoPlayer.rotateLeft();
				}
			}
			catch (Exception ex)
			{
				Logger.W(TAG, ex);
			}
		}
		public void RotateRight()
		{
			if (CurrentState == PlayState.Closed || CurrentState == PlayState.Stopped || CurrentState == PlayState.None || getCyberLinkState() == CLPlayState.CLPlayStateUnknow)
			{
				return;
			}
			try
			{
				if (PlayingList.CurrentMediaType == MediaType.Photo)
				{
					photoPlayer.rotateRight();
				}
			}
			catch (Exception ex)
			{
				Logger.W(TAG, ex);
			}
		}
		public int Volume
		{
			get
			{
				// Returns 0 when closed or unknown, and for photos, which have no volume.
				if (CurrentState == PlayState.Closed || getCyberLinkState() == CLPlayState.CLPlayStateUnknow)
				{
					return 0;
				}
				try
				{
					if (PlayingList.CurrentMediaType == MediaType.Video)
					{
						return videoPlayer.volume;
					}
					else if (PlayingList.CurrentMediaType == MediaType.Music)
					{
						return audioPlayer.volume;
					}
					else
					{
						return 0;
					}
				}
				catch (Exception ex)
				{
					Logger.W(TAG, ex);
					return 0;
				}
			}
			set
			{
				try
				{
					if (PlayingList.CurrentMediaType == MediaType.Video)
					{
						// Writes only on a change, so setting the current volume makes no native
						// call. Unlike the getter, the setter has no state guard.
						if (videoPlayer.volume != value)
						{
							videoPlayer.volume = value;
						}
					}
					else if (PlayingList.CurrentMediaType == MediaType.Music)
					{
						if (audioPlayer.volume != value)
						{
							audioPlayer.volume = value;
						}
					}
					if (Logger.IsD)
					{
						Logger.D(TAG, "Volume change ->" + value);
					}
				}
				catch (Exception ex)
				{
					Logger.W(TAG, ex);
				}
			}
		}
		/// <summary>
		/// Routed the same way as Volume; photos and closed or unknown states read false.
		/// </summary>
		public bool Mute
		{
			get
			{
				if (CurrentState == PlayState.Closed || getCyberLinkState() == CLPlayState.CLPlayStateUnknow)
				{
					return false;
				}
				try
				{
					if (PlayingList.CurrentMediaType == MediaType.Video)
					{
						return videoPlayer.mute;
					}
					else if (PlayingList.CurrentMediaType == MediaType.Music)
					{
						return audioPlayer.mute;
					}
					else
					{
						return false;
					}
				}
				catch (Exception ex)
				{
					Logger.W(TAG, ex);
					return false;
				}
			}
			set
			{
				try
				{
					if (PlayingList.CurrentMediaType == MediaType.Video)
					{
						videoPlayer.mute = value;
					}
					else if (PlayingList.CurrentMediaType == MediaType.Music)
					{
						audioPlayer.mute = value;
					}

					if (Logger.IsD)
					{
						Logger.D(TAG, "Mute change ->" + value);
					}

				}
				catch (Exception ex)
				{
					Logger.W(TAG, ex);
				}
			}
		}
		public long Duration
		{
			get
			{
				// Returns 0 whenever nothing is active, including while Stopped, and for photos.
				if (CurrentState == PlayState.Closed || CurrentState == PlayState.Stopped || CurrentState == PlayState.None || getCyberLinkState() == CLPlayState.CLPlayStateUnknow)
				{
					return 0;
				}
				try
				{
					if (PlayingList.CurrentMediaType == MediaType.Video)
					{
						return videoPlayer.duration;
					}
					else if (PlayingList.CurrentMediaType == MediaType.Music)
					{
						return audioPlayer.duration;
					}
					else
					{
						return 0;
					}
				}
				catch (Exception ex)
				{
					Logger.W(TAG, ex);
					return 0;
				}
			}
		}

		public long Position
		{
			get
			{
				if (CurrentState == PlayState.Closed || CurrentState == PlayState.Stopped || CurrentState == PlayState.None || getCyberLinkState() == CLPlayState.CLPlayStateUnknow)
				{
					return 0;
				}
				try
				{
					if (PlayingList.CurrentMediaType == MediaType.Video)
					{
						return videoPlayer.currentPosition;
					}
					else if (PlayingList.CurrentMediaType == MediaType.Music)
					{
						return audioPlayer.currentPosition;
					}
					else
					{
						return 0;
					}
				}
				catch (Exception ex)
				{
					Logger.W(TAG, ex);
					return 0;
				}
			}
			set
			{
				try
				{
					if (PlayingList.CurrentMediaType == MediaType.Video)
					{
						// The long is narrowed to int for the native player. In the default
						// unchecked context out-of-range values wrap, e.g. 3,000,000,000 becomes
						// -1,294,967,296.
						videoPlayer.currentPosition = (int)value;
					}
					else if (PlayingList.CurrentMediaType == MediaType.Music)
					{
						audioPlayer.currentPosition = (int)value;
					}

					if (Logger.IsD)
					{
						Logger.D(TAG, "Position change ->" + value);
					}


				}
				catch (Exception ex)
				{
					Logger.W(TAG, ex);
				}
			}
		}

		public int ErrorCode
		{
			get;
			protected set;
		}

		public PlayState CurrentState
		{
			get
			{
				try
				{
					return currentState;
				}
				catch (COMException ex)
				{
					Logger.W(TAG, ex);
					return PlayState.Closed;
				}
				catch (Exception ex)
				{
					Logger.W(TAG, ex);
					return PlayState.Closed;
				}
			}
			// Internal, so CLCallback can map native state notices onto it. Setting it raises no
			// event.
			internal set
			{
				currentState = value;
			}
		}

		/// <summary>
		/// Created once in the constructor and never replaced.
		/// </summary>
		public IPlayingList PlayingList
		{
			get
			{
				return playingList;
			}
		}
        #endregion
	}
}
