/*
 * Progress callback carrying progress event arguments plus the caller's cookie object.
 */
using System.ComponentModel;

namespace MilaRo.Common
{
    public delegate void ProgressHandlerDelegate(ProgressChangedEventArgs e, object cookie);
}
