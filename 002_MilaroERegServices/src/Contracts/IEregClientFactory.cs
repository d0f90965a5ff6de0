/*
 * Builds a configured IERegClient from the settings, printer-model payment codes and VAT
 * departments, or an EregError.
 */
using Milaro.EReg.ConfigurationModels;
using Milaro.EReg.Models;
using LanguageExt;

namespace Milaro.EReg.Contracts;

public interface IEregClientFactory
{
    Either<EregError, IERegClient> Configure(ERegConfiguration configuration, PrinterModelConfigs printerModelConfigs,
        VatDepartments vatDepartments);
}
