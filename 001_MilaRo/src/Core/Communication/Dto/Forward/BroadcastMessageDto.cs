/*
 * Immutable broadcast message holding a sender, a broadcast target, a function and a JSON payload
 * string. Equality and hashing cover the same four fields, Id, From, To and Payload. Apply sends
 * the instance to the consumer's broadcast overload.
 */
namespace MilaRo.Core.Communication.Dto.Forward;

public class BroadcastMessageDto : IDhMessageDto
{
    public string Id { get; }
    public DhAddressDto From { get; }
    public DhBroadcastAddressDto To { get; }
    public DhFunctionDto Function { get; }
    public string Payload { get; }

    public BroadcastMessageDto(string id, DhAddressDto from, DhBroadcastAddressDto to, DhFunctionDto function,
        string payload, DhCallbackAction callbackAction = null)
    {
        Id = id;
        From = from;
        To = to;
        Function = function;
        Payload = payload;
    }

    public override string ToString()
    {
        return $"{nameof(Id)}: {Id}, {nameof(From)}: {From}, {nameof(To)}: {To}, {nameof(Payload)}: {Payload}";
    }

    /// <summary>
    /// Function is left out of both equality and the hash, so two messages that differ only in
    /// function compare equal.
    /// </summary>
    protected bool Equals(BroadcastMessageDto other)
    {
        return string.Equals(Id, other.Id) && Equals(From, other.From) && Equals(To, other.To) &&
               Equals(Payload, other.Payload);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((BroadcastMessageDto)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Each step multiplies by 397 and XORs in the next field's hash, with null counting as
            // 0; unchecked lets the multiplication wrap on overflow instead of throwing.
            int hashCode = (Id != null ? Id.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (From != null ? From.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (To != null ? To.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Payload != null ? Payload.GetHashCode() : 0);
            return hashCode;
        }
    }

    /// <summary>
    /// Overload resolution picks Receive(BroadcastMessageDto) at compile time, which is how each
    /// adapter chooses its conversion without type checks.
    /// </summary>
    public void Apply(IDhMessageDtoConsumer consumer) => consumer.Receive(this);
}
