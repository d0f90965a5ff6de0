using System;

namespace MilaRo.Content
{
    /// <summary>
    /// One file to copy; the comments give the JSON key and type used on the wire.
    /// </summary>
    public class PasteItem
    {
        //name="id" type="string"
        public String Id { get; set; }

        //name="file_name" type="string"
        public String FileName { get; set; }

        //name="file_size" type="int64"
        public long FileSize { get; set; }

        //name="last_modified" type="string"
        public String ModifiedTime { get; set; }
    }
}
