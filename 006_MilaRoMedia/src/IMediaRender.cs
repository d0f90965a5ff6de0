using System.Collections.Generic;

namespace MilaRo.Media {

    /// <summary>
    /// Player State
    /// </summary>
    public enum PlayState {
        /// <summary>
        /// Buffering
        /// </summary>   
        Buffering,
        /// <summary>
        /// Playing
        /// </summary>
        Playing,
        /// <summary>
        /// Paused
        /// </summary>
        Paused,
        /// <summary>
        /// Stopped
        /// </summary>
        Stopped,
        /// <summary>
        /// Closed
        /// </summary>
        Closed
    }
     
    /// <summary>
    /// Handler for player state changes: new state, position and playing index
    /// </summary>
    public delegate void StatusChangedHandler(PlayState ps, long position,int playingIndex);
        
    /// <summary>
    /// Media Render Interface
    /// </summary>
    public interface IMediaRender {
        
        /// <summary>
        /// Player Status change event
        /// </summary>
        event StatusChangedHandler StatusChanged;

        /// <summary>
        /// Get Player State
        /// </summary>
        PlayState CurrentState { get; }

        /// <summary>
        /// Get Playing List
        /// </summary>
        IPlayingList PlayingList { get; }

        /// <summary>
        /// Play
        /// </summary>
        /// <param name="startIndex">start playing index</param>
        void Play(int startIndex);

        /// <summary>
        /// Pause
        /// </summary>
        void Pause();

        /// <summary>
        /// Resume
        /// </summary>
        void Resume();

        /// <summary>
        /// Stop
        /// </summary>
        void Stop();

        /// <summary>
        /// Closed
        /// </summary>
        void Closed();

        /// <summary>
        /// The rotation commands take no arguments. The endpoint reports success as soon as the
        /// call returns.
        /// </summary>
        void RotateLeft();
        void RotateRight();

        /// <summary>
        /// Get current media duration
        /// </summary>
        long Duration { get; }

        /// <summary>
        /// Get or Set play position
        /// </summary>
        long Position { get; set; }

        /// <summary>
        /// Get last error code
        /// </summary>
        int ErrorCode { get; }

        /// <summary>
        /// Next
        /// </summary>
        void Next();

        /// <summary>
        /// Prev
        /// </summary>
        void Prev();

        /// <summary>
        /// Get or set volume
        /// </summary>
        int Volume { get; set; }

        /// <summary>
        /// Get or set mute
        /// </summary>
        bool Mute { get; set; }
    }

    /// <summary>
    /// Playing List
    /// </summary>
    public interface IPlayingList {

        /// <summary>
        /// Current Content Type
        /// </summary>
        string CurrentMediaType { get; set; }

        /// <summary>
        /// Get or set version
        /// </summary>
        string Version { get; set; }
        
        /// <summary>
        /// Get playing list items
        /// </summary>
        MediaItem[] Items { get; }
        
        /// <summary>
        /// Current playing index
        /// </summary>
        int CurrentIndex { get; set; }

        /// <summary>
        /// insert
        /// </summary>
        /// <param name="mediaType">content type of the items</param>
        /// <param name="indexBefore">index to insert before</param>
        /// <param name="urls">items to insert</param>
        void Insert(string mediaType, int indexBefore, MediaItem[] urls);
        
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="items">indexes of the items to delete</param>
        void Delete(int[] items);

        /// <summary>
        /// Move
        /// </summary>
        /// <param name="indexBefore">index to move before</param>
        /// <param name="items">indexes of the items to move</param>
        void Move(int indexBefore, int[] items);
        
        /// <summary>
        /// Clear
        /// </summary>
        void Clear();


    }
}
