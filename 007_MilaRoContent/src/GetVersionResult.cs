/*
 * Holds an integer result, an error string and a version string, serialized under the lowercase
 * names given in each DataMember attribute.
 */
using System.Runtime.Serialization;

namespace MilaRo.Content
{
    [DataContract]
    public class GetVersionResult
    {
        [DataMember(Name = "result")]
        public int Result { get; set; }

        [DataMember(Name = "error")]
        public string Error { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }
    }
}
