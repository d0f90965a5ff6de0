/*
 * Serilog enricher that shortens SourceContext to the type name after its last dot.
 */
using Serilog.Core;
using Serilog.Events;

namespace Milaro.Functionalities.DependencyInjection;

public class VELREFENEnricher : ILogEventEnricher
{
    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        var rawSourceContext = logEvent.Properties.GetValueOrDefault("SourceContext")?.ToString();
        if (rawSourceContext != null)
        {
            var lastIndexOf = rawSourceContext.LastIndexOf('.');
            // A string property renders with surrounding quotes, and ..^1 drops the closing one:
            // "Milaro.Functionalities.Api.FiscalReceiptPrinter" becomes FiscalReceiptPrinter.
            rawSourceContext = rawSourceContext[(lastIndexOf + 1)..^1];
        }

        logEvent.AddOrUpdateProperty(
            propertyFactory.CreateProperty("SourceContext", rawSourceContext)
            );
    }
}
