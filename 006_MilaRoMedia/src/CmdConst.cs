/*
 * Groups the string constants that name render commands (playback, volume, navigation, rotation,
 * playlist) and playlist-editing commands.
 */
namespace MilaRo.Media
{
	public class CmdConst
	{
		
		public class Render
		{
			public const string Play = "play";
			public const string Resume = "resume";
			public const string Pause = "pause";
			public const string Stop = "stop";
			public const string Status = "status";
			public const string Seek = "seek";
			public const string Volume = "volume";
			public const string Mute = "mute";
			/// <summary>
			/// The member is named Prev, but its value is the full word "previous".
			/// </summary>
			public const string Next = "next";
			public const string Prev = "previous";
			public const string Closed = "closed";
			public const string RotateLeft = "rotateLeft";
			public const string RotateRight = "rotateRight";
			public const string Playlist = "playlist";
		}
		public class Playlist
		{
			public const string Get = "get";
			public const string Clear = "clear";
			public const string Insert = "insert";
			public const string Delete = "delete";
			public const string Move = "move";
		}
	}
}
