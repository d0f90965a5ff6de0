/*
 * Completion callback carrying async event arguments plus the caller's cookie object.
 */
using System.ComponentModel;

namespace MilaRo.Common
{
    public delegate void CompletedHandlerDelegate(AsyncCompletedEventArgs e, object cookie);
}
