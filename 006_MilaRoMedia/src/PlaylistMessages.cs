/*
 * Wire shapes for the playlist commands and the playlist fetch. Member names match the JSON keys
 * that PlaylistClient writes by hand. RenderClient receives PlaylistGetResult and passes it to
 * PlaylistClient.UpdateSelf.
 */
using System;
using System.Runtime.Serialization;

namespace MilaRo.Media
{
    [DataContract]
    public class InsertArgs
    {
        [DataMember(Name = "version")]
        public string Version { get; set; }

        [DataMember(Name = "index_before")]
        public int IndexBefore { get; set; }

        [DataMember(Name = "content_type")]
        public string ContentType { get; set; }

        [DataMember(Name = "items")]
        public MediaItem[] Items { get; set; }
    }

    [DataContract]
    public class DeleteArgs
    {
        /// <summary>
        /// The data contract serializers write a member with Order = 1 after members that have no
        /// Order, so items comes before version.
        /// </summary>
        [DataMember(Name = "version", Order = 1)]
        public string Version { get; set; }

        [DataMember(Name = "items")]
        public Int32[] Items { get; set; }
    }

    [DataContract]

    public class MoveArgs
    {
        [DataMember(Name = "version", Order = 1)]
        public string Version { get; set; }

        [DataMember(Name = "index_before")]
        public int IndexBefore { get; set; }

        [DataMember(Name = "items")]
        public Int32[] Items { get; set; }
    }

    [DataContract]
    public class PlaylistGetResult
    {
        [DataMember(Name = "result")]
        public int Result { get; set; }

        [DataMember(Name = "content_type")]
        public string ContentType { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }

        /// <summary>
        /// The remote playing index; UpdateSelf copies it into PlaylistClient.CurrentIndex.
        /// </summary>
        [DataMember(Name = "current")]
        public int CurrentIndex { get; set; }

        [DataMember(Name = "items")]
        public MediaItem[] Items { get; set; }
    }
}
