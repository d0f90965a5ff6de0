/*
 * Request body for importing files. Path and FileInfo must be present in the JSON, while
 * FileMaxNumber may be omitted and then stays null. Equality and hashing cover all three
 * properties.
 */
using Newtonsoft.Json;

namespace Milaro.Functionalities.Api.Dto;

public class ImportFileDto
{
    [JsonRequired] public string Path { get; set; }
    [JsonRequired] public string FileInfo { get; set; }
    public int? FileMaxNumber { get; set; }

    protected bool Equals(ImportFileDto other)
    {
        return string.Equals(Path, other.Path) && Equals(FileInfo, other.FileInfo) && Equals(FileMaxNumber, other.FileMaxNumber);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((ImportFileDto)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Each field is folded in with a multiply by 397 and an XOR, wrapping on overflow. A
            // null string or an empty FileMaxNumber contributes 0, so two nulls still hash alike.
            return ((((Path != null ? Path.GetHashCode() : 0) * 397) ^ (FileInfo != null ? FileInfo.GetHashCode() : 0)) * 397) ^ (FileMaxNumber.HasValue ? FileMaxNumber.GetHashCode() : 0);
        }
    }
}
