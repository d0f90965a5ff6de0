/*
 * Request body for exporting one file description to a path. Newtonsoft.Json fails deserialization
 * when either property is absent, and equality and hashing combine both properties.
 */
using Milaro.Core.Model;
using Newtonsoft.Json;

namespace Milaro.Functionalities.Api.Dto;

public class ExportFileDto
{
    [JsonRequired] public string Path { get; set; }
    [JsonRequired] public FileDescription FileDescription { get; set; }

    protected bool Equals(ExportFileDto other)
    {
        // Path uses ordinal string equality. FileDescription is compared through that type's own
        // Equals, so two nulls count as equal.
        return Path == other.Path && Equals(FileDescription, other.FileDescription);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((ExportFileDto)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            return ((Path != null ? Path.GetHashCode() : 0) * 397) ^ (FileDescription != null ? FileDescription.GetHashCode() : 0);
        }
    }
}
