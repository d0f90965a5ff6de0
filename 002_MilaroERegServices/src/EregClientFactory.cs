/*
 * Implements the factory interface by passing its arguments straight to ERegClient.Configure and
 * returning that result, success or EregError, unchanged.
 */
using Milaro.EReg.ConfigurationModels;
using Milaro.EReg.Contracts;
using Milaro.EReg.Models;
using LanguageExt;

namespace Milaro.EReg.Services;

public class EregClientFactory : IEregClientFactory
{       
    public Either<EregError, IERegClient> Configure(ERegConfiguration configuration,
        PrinterModelConfigs printerModelConfigs,
        VatDepartments vatDepartments)
    {
        return ERegClient.Configure(configuration, printerModelConfigs, vatDepartments);
    }
}
