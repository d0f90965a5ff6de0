/*
 * Holds a forward call's function descriptor and a dynamic body whose members are resolved only at
 * run time.
 */
using MilaRo.Core.Communication.Dto.Forward;

namespace Milaro.Core.Model;

public class DhPayload
{
    public DhPayload(DhFunctionDto function, dynamic body)
    {
        Function = function;
        Body = body;
    }

    public DhFunctionDto Function {get; set;}
    public dynamic Body {get; set;}
}
