using System.Collections.Generic;

namespace MilaRo.Core.Communication.Dto.Forward;

/// <summary>
/// What the sender asks to be done with the answer. The client does not read it: it copies it,
/// whatever its fields, from the request to the answer.
/// </summary>
public class DhCallbackAction : Dictionary<string, object>
{
}
