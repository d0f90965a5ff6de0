/*
 * Mutable error payload with a description, a numeric code and untyped data.
 */
using Newtonsoft.Json;

namespace MilaRo.Core.Communication.Dto;

public class DhError
{
    public string Description;
    public int Code;
    public object Data;

    public DhError()
    {
    }
}
