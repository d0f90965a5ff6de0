/*
 * Holds two operation descriptions with the same properties. DhOperationDtoWithDeviceNames has
 * value equality, a matching hash and a short text form. DhOperationDtoWithError overrides none of
 * these, so its instances compare by reference.
 */
using MilaRo.Core.Communication.Dto.Forward;

namespace MilaRo.Core.Communication.Dto;

using System.Linq;

public class DhOperationDtoWithDeviceNames : IDhOperationDto
{
    public DhFunctionDto Function { get; set; }
    public string Description { get; set; }
    public string Category { get; set; }
    public DhDeviceNameDto[] DeviceNames { get; set; }
    public string[] Errors { get; set; }
    public bool Active { get; set; }

    /// <summary>
    /// Compares Active, Function, Description, Category and DeviceNames, but not Errors. The arrays
    /// match when they are the same reference (including both null) or when both are non-null and
    /// equal element by element in order.
    /// </summary>
    protected bool Equals(DhOperationDtoWithDeviceNames other)
    {
        return Active == other.Active && Equals(Function, other.Function) && string.Equals(Description, other.Description) &&
               string.Equals(Category, other.Category) &&
               (DeviceNames == other.DeviceNames ||
                DeviceNames != null && other.DeviceNames != null && DeviceNames.SequenceEqual(other.DeviceNames));
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((DhOperationDtoWithDeviceNames)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            int hashCode = (Function != null ? Function.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Category != null ? Category.GetHashCode() : 0);
            // Names are folded in order, in line with SequenceEqual, so ["a","b"] and ["b","a"]
            // are unequal and generally hash differently. A null array and an empty one both
            // contribute 0 even though they are unequal, which a hash may do.
            hashCode = (hashCode * 397) ^ (DeviceNames != null ? DeviceNames.Aggregate(0, (hash, name) => (hash * 397) ^ (name != null ? name.GetHashCode() : 0)) : 0);
            hashCode = (hashCode * 397) ^ Active.GetHashCode();
            return hashCode;
        }
    }

    /// <summary>
    /// Interpolating DeviceNames prints the array's type name, not its elements; Errors and Active
    /// are left out.
    /// </summary>
    public override string ToString()
    {
        return $"{nameof(Function)}: {Function}, {nameof(Description)}: {Description}, {nameof(Category)}: {Category}, {nameof(DeviceNames)}: {DeviceNames}";
    }
}

public class DhOperationDtoWithError : IDhOperationDto
{
    public DhFunctionDto Function { get; set; }
    public string Description { get; set; }
    public string Category { get; set; }
    public DhDeviceNameDto[] DeviceNames { get; set; }
    public string[] Errors { get; set; }
    public bool Active { get; set; }
}
