/*
 * Wraps a message id string with value equality: two ids are equal when their strings match
 * ordinally, null included, and the hash is the string's hash or 0 for null.
 */
using System;

namespace Milaro.Core.Model;

public class MessageId
{
    public override string ToString() => $"Value: {Value}";

    public string Value { get; }

    public MessageId(string value)
    {
        Value = value;
    }

    protected bool Equals(MessageId other)
    {
        return string.Equals(Value, other.Value);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((MessageId)obj);
    }

    public override int GetHashCode()
    {
        return Value != null ? Value.GetHashCode() : 0;
    }
}
