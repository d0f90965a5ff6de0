/*
 * Carries one read-only flag telling event handlers whether an operation completed.
 */
namespace Milaro.Core.Common;

public class CompletedEventArgs
{
    public bool HasCompleted { get; }

    public CompletedEventArgs(bool hasCompleted)
    {
        HasCompleted = hasCompleted;
    }
}
