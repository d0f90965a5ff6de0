/*
 * Wraps the file-management result of a delete. Two instances are equal only when both are exactly
 * this type and their results are equal by the result's own Equals. ToString prints the result.
 */
using Milaro.Core.Contracts;

namespace Milaro.Functionalities.Api.Dto;

public class DeleteFileResponseDto
{
    public IFileManagementResult Result { get; set; }

    protected bool Equals(DeleteFileResponseDto other)
    {
        return Equals(Result, other.Result);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((DeleteFileResponseDto)obj);
    }

    public override int GetHashCode()
    {
        return Result is null ? 0 : Result.GetHashCode();
    }

    public override string ToString()
    {
        return $"{nameof(Result)}: {Result}";
    }
}
