/*
 * Dispatches one message and returns a LanguageExt Try that holds either a dispatch result or the
 * failure.
 */
using Milaro.Core.Models;
using LanguageExt;
using Milaro.Core.Model;

namespace MilaRo.Core.Communication;

public interface IDhDispatcher
{
    Try<IDispatchResult> Dispatch(IDhMessage message);
}
