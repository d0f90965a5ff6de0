/*
 * Defines shared string constants that name properties of content items, containers and the
 * library as a whole, plus an enum of the four content categories. These members hold no state or
 * logic, so they only give callers one spelling for each name.
 */
namespace MilaRo.Content
{
    /// <summary>
    /// Because these are const fields, each value is copied into referencing code at compile time,
    /// so changing a string requires those callers to be rebuilt.
    /// </summary>
    public class ContentMetadata
    {
        public const string Id = "id";
        public const string FileName = "filename";
        public const string FileSize = "filesize";
        public const string ModifiedTime = "modified";
        public const string Title = "title";
        public const string MimeType = "mimetype";
        public const string Duration = "duration";
        public const string Dimension = "dimension";
        public const string Artist = "artist";
        public const string Genre = "genre";
        public const string Album = "album";
        public const string TakenTime = "taken_time";
        public const string Location = "location";
        public const string ImportTime = "import_time";
        public const string AudioBitrate = "audio_bitrate";
        public const string VideoBitrate = "video_bitrate";
        public const string AudioCodec = "audio_codec";
        public const string VideoCodec = "video_codec";
        public const string Fps = "fps";
        public const string Camera = "camera";
        public const string CameraType = "camera_type";
        public const string Composer = "composer";
        public const string Track = "track";
        public const string Orientation = "orientation";
        public const string Language = "language";
    }

    public class ContainersMeta
    {
        /// <summary>
        /// These are the same strings as ContentMetadata.Id and Title, so both classes produce
        /// identical names for these two properties.
        /// </summary>
        public const string Id = "id";
        public const string Title = "title";

        public const string SubContainerCount = "sub_containers_count";

        public const string SubItemCount = "sub_items_count";
    }

    public class LibraryMeta
    {
        public const string TotalContainerCount = "total_containers_count";
        public const string TotalItemCount = "total_items_count";
        public const string Containers = "containers";
        public const string Items = "items";
        public const string Version = "version";
    }

    /// <summary>
    /// Members take implicit values Photo 0, Music 1, Video 2 and File 3, so inserting a member
    /// shifts the numbers of every member after it.
    /// </summary>
    public enum ContentCategory
    {
        Photo,
        Music,
        Video,
        File
    }
}
