/*
 * Contract for objects that accept a CancellationToken to observe later.
 */
using System.Threading;

namespace MilaRo
{
    public interface ICancellable
    {
        void SetCancellationToken(CancellationToken ct);
    }
}
