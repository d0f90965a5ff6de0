/*
 * Immutable point-to-point message holding a sender, a recipient, a function, a JSON payload
 * string and an optional callback action. Unlike the broadcast DTO it keeps the callback, and both
 * equality and the hash include it alongside Id, From, To and Payload.
 */
namespace MilaRo.Core.Communication.Dto.Forward;

public class ForwardMessageDto : IDhMessageDto
{
    public string Id { get; }
    public DhAddressDto From { get; }
    public DhAddressDto To { get; }
    public DhFunctionDto Function { get; }
    public string Payload { get; }
    /// <summary>
    /// Null when the constructor is called without a callback.
    /// </summary>
    public DhCallbackAction CallbackAction { get; }

    public ForwardMessageDto(string id, DhAddressDto from, DhAddressDto to, DhFunctionDto function, string payload,
        DhCallbackAction callbackAction = null)
    {
        Id = id;
        From = from;
        To = to;
        Function = function;
        CallbackAction = callbackAction;
        Payload = payload;
    }

    public override string ToString()
    {
        return
            $"{nameof(Id)}: {Id}, {nameof(From)}: {From}, {nameof(To)}: {To}, {nameof(Payload)}: {Payload}, {nameof(CallbackAction)}: {CallbackAction}";
    }

    /// <summary>
    /// Function is not compared. Payload goes through static object.Equals, which for two non-null
    /// strings ends in string value equality.
    /// </summary>
    protected bool Equals(ForwardMessageDto other)
    {
        return string.Equals(Id, other.Id) && Equals(From, other.From) && Equals(To, other.To) &&
               Equals(Payload, other.Payload) && Equals(CallbackAction, other.CallbackAction);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != this.GetType()) return false;
        return Equals((ForwardMessageDto)obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Mixes the same five fields as Equals with the 397 multiply-and-XOR pattern, so equal
            // instances get equal hashes; a null callback contributes 0.
            int hashCode = (Id != null ? Id.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (From != null ? From.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (To != null ? To.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Payload != null ? Payload.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (CallbackAction != null ? CallbackAction.GetHashCode() : 0);
            return hashCode;
        }
    }

    /// <summary>
    /// Routes to Receive(ForwardMessageDto), where the message adapter parses Payload again.
    /// </summary>
    public void Apply(IDhMessageDtoConsumer consumer) => consumer.Receive(this);
}
