/*
 * Data contract for one playlist entry. Each property is serialized under the snake_case key that
 * the playlist JSON messages use, so items travel in that form.
 */
using System.Runtime.Serialization;

namespace MilaRo.Media
{
    [DataContract]
    public class MediaItem
    {

        [DataMember(Name = "absolute_url")]
        public string AbsoluteUrl { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "duration")]
        public long Duration { get; set; }

        [DataMember(Name = "size")]
        public long Size { get; set; }

        [DataMember(Name = "artist")]
        public string Artist { get; set; }

        [DataMember(Name = "album_name")]
        public string AlbumName { get; set; }

        [DataMember(Name = "thumbnail_url")]
        public string ThumbnailUrl { get; set; }

        [DataMember(Name = "device_name")]
        public string DeviceName { get; set; }

        /// <summary>
        /// Duration and Size start at zero. PlaylistClient.Insert treats zero as unknown and leaves
        /// these fields out of the JSON it sends.
        /// </summary>
        public MediaItem()
        {
            Duration = 0;
            Size = 0;
        }
    }
}
