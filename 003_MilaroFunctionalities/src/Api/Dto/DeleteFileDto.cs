/*
 * Request body naming a file to delete. Newtonsoft.Json rejects input that lacks either property,
 * and equality compares both strings ordinally.
 */
using Newtonsoft.Json;

namespace Milaro.Functionalities.Api.Dto;

public class DeleteFileDto
{
    [JsonRequired] public string Path { get; set; }
    [JsonRequired] public string FileInfo { get; set; }
    
    protected bool Equals(DeleteFileDto other)
    {
        return string.Equals(Path, other.Path) && Equals(FileInfo, other.FileInfo);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((DeleteFileDto)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // The multiply by 397 may overflow, and unchecked lets it wrap instead of throwing. A
            // null property hashes as 0, matching Equals, which treats two nulls as equal.
            return ((Path != null ? Path.GetHashCode() : 0) * 397) ^ (FileInfo != null ? FileInfo.GetHashCode() : 0);
        }
    }
}
