/*
 * Wraps a device name as a value object. Two instances are equal only when they are of exactly the
 * same type and hold the same name, compared ordinally. A null name hashes to 0.
 */
namespace Milaro.Core.Models;

public class DeviceName
{
    public string Name { get; }

    public DeviceName(string name)
    {
        Name = name;
    }

    protected bool Equals(DeviceName other)
    {
        return string.Equals(Name, other.Name);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((DeviceName)obj);
    }

    public override int GetHashCode()
    {
        return Name?.GetHashCode() ?? 0;
    }
}
