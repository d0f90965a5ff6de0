using System;
using System.Reflection;
using Milaro.Core.Common;
using LanguageExt;
using static LanguageExt.Prelude;

namespace MilaRo.Core.Communication;

/// <summary>
/// A route's work: the argument is mapped to the work's parameter type, and the work's result is
/// None for an action or a null result.
/// </summary>
public class FunctionWrapper
{
    private readonly Delegate _work;
    private readonly IObjectMapper _mapper;

    public FunctionWrapper(Delegate work, IObjectMapper mapper)
    {
        _work = work;
        _mapper = mapper;
    }

    public Option<T> Invoke<T>(object args)
    {
        try
        {
            var result = _work.DynamicInvoke(_mapper.Map(args));
            return _work.Method.ReturnType == typeof(void) ? None : Optional((T)result);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            throw e.InnerException;
        }
    }
}
