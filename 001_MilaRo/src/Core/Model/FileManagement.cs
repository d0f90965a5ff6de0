/*
 * Defines the result objects for file export, delete and import operations and the per-file
 * description an import returns. Each type has value equality: instances match only when they
 * share the exact runtime type and their fields compare equal. Each GetHashCode mixes the same
 * fields with a multiply-by-397-and-xor step, so equal objects hash alike.
 */
using System.Collections.Generic;
using Milaro.Core.Contracts;

namespace Milaro.Core.Model;

public class ExportFileResult :IFileManagementResult
{
    public string Status { get; set; }

    /// <summary>
    /// Status strings are compared with ==, which is ordinal and case-sensitive, and two null
    /// statuses match.
    /// </summary>
    protected bool Equals(ExportFileResult other)
    {
        return Status == other.Status;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((ExportFileResult) obj);
    }

    public override int GetHashCode()
    {
        return Status != null ? Status.GetHashCode() : 0;
    }

    public override string ToString()
    {
        return $"Status: {Status}";
    }
}

/// <summary>
/// Same equality shape as ExportFileResult, but the GetType check means an export result and a
/// delete result with equal Status never match.
/// </summary>
public class DeleteFileResult :IFileManagementResult
{
    public string Status { get; set; }

    protected bool Equals(DeleteFileResult other)
    {
        return Status == other.Status;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((DeleteFileResult) obj);
    }

    public override int GetHashCode()
    {
        return Status != null ? Status.GetHashCode() : 0;
    }

    public override string ToString()
    {
        return $"Status: {Status}";
    }
}

public class ImportFileResult : IFileManagementResult
{
    public string Status { get; set; }
    public int NumberOfFiles { get; set; }
    public List<FileDescription> FilesDescription { get; set; }

    protected bool Equals(ImportFileResult other)
    {
        // The lists match when both are null or hold equal descriptions in the same order.
        return Status == other.Status && NumberOfFiles == other.NumberOfFiles &&
               (FilesDescription == other.FilesDescription || FilesDescription != null && other.FilesDescription != null && FilesDescription.SequenceEqual(other.FilesDescription));
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((ImportFileResult) obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = (Status != null ? Status.GetHashCode() : 0);
            // With a Status hash h and NumberOfFiles n, the mix is h*397 ^ n, then that times 397
            // xor the list hash; unchecked lets the products wrap instead of throwing.
            hashCode = (hashCode*397) ^ NumberOfFiles;
            // The list hash folds in its elements, which matches the element comparison in Equals.
            hashCode = (hashCode*397) ^ (FilesDescription != null ? FilesDescription.Aggregate(0, (hash, file) => (hash*397) ^ (file != null ? file.GetHashCode() : 0)) : 0);
            return hashCode;
        }
    }

    public override string ToString()
    {
        // FilesDescription is formatted by List's own ToString, which prints the list's type name
        // rather than its entries.
        return $"{nameof(Status)}: {Status}, {nameof(NumberOfFiles)}: {NumberOfFiles}, {nameof(FilesDescription)}: {FilesDescription}";
    }
}


/// <summary>
/// Describes one file by name, size and last write time held as strings, plus its raw bytes.
/// </summary>
public class FileDescription
{
    public string Name { get; set; }
    public string Size { get; set; }
    public string LastWriteTime { get; set; }
    public byte[] Binary { get; set; }

    protected bool Equals(FileDescription other)
    {
        // Binary goes through object.Equals, so two arrays match only when they are the same
        // instance or both null; the array's GetHashCode below is likewise identity-based, keeping
        // hash and equality consistent.
        return Name == other.Name
               && Size == other.Size
               && LastWriteTime == other.LastWriteTime
               && Equals(Binary, other.Binary);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((FileDescription) obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = (Name != null ? Name.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (Size != null ? Size.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (LastWriteTime != null ? LastWriteTime.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (Binary != null ? Binary.GetHashCode() : 0);
            return hashCode;
        }
    }
}
