using MilaRo.Core.Communication;
using LanguageExt;

namespace Milaro.Functionalities.Services;

/// <summary>
/// StartClient returns false when the client is already running; CreateSubscription yields an
/// Option, so callers must handle None.
/// </summary>
public interface IMilaroClientService
{
    /// <summary>
    /// Startet den Milaro.Client
    /// </summary>
    /// <returns>False wenn der Client bereits gestartet ist, True wenn der Client neu gestartet wird.</returns>
    bool StartClient();

    /// <summary>
    /// Erstellt die benötigten Subscriptions
    /// </summary>
    Option<DhSubscription> CreateSubscription();

    /// <summary>
    /// Stoppt den Milaro.Client
    /// </summary>
    void StopClient();
}
