/*
 * Produces the final client configuration in two layers: values from app settings are loaded
 * first, then command-line switches are applied over them. The process exits instead of returning
 * when help or version was shown (code 0) or when reading failed (code -1, after logging).
 */
using System;
using Milaro.Functionalities.Models;
using Milaro.Functionalities.Models.TiConnector;
using Milaro.Core.Common;
using Milaro.Core.Model;
using Milaro.Core.Models;
using Microsoft.Extensions.Configuration;
using Serilog;
using static Milaro.Core.Common.ConfigurationFnExtensions;
using static Milaro.Core.Helpers.EitherExtensions;

namespace Milaro.Functionalities.Services;

public class DhConfigurationService
{
    private readonly CommandlineParser _commandlineParser;
    private readonly IConfiguration _appConfiguration;

    public DhConfigurationService(IConfiguration appConfiguration, CommandlineParser commandlineParser)
    {
        _appConfiguration = appConfiguration;
        _commandlineParser = commandlineParser;
    }

    public MilaRoClientConfig GetConfiguration(string[] cmdLineArgs)
    => GetFromAppSettings()
        .Then(config => _commandlineParser.ParseCommandLine(cmdLineArgs, config))
        .Right(cfg =>
        {
            if (cfg.Show)
            {
                Environment.Exit(0);
            }

            return cfg;
        })
        .Left(error =>
        {
            Log.Error(error.Exception, error.Message);
            Environment.Exit(-1);
            // Never reached, because Environment.Exit ends the process; it only gives the lambda a
            // return value.
            return null;
        });

    private MilaRoClientConfig GetFromAppSettings()
        => _appConfiguration
            .GetSectionOption<MilaRoClientConfig>()
            .IfNone(new MilaRoClientConfig())
            .Then(config =>
            {
                // ThrowIfError throws outside the Either chain, so a version error comes out of
                // GetConfiguration as an exception rather than taking the logged exit path.
                config.Version = DhcVersion.Current().ThrowIfError().ToString();
                _appConfiguration.GetSectionOption<EReg.Models.PrinterModelConfigs>().IfSome(configs => config.PrinterModelConfigs = configs);
                _appConfiguration.GetSectionOption<EReg.Models.VatDepartments>().IfSome(configs => config.VatDepartments = configs);
                _appConfiguration.GetSectionOption<EReg.ConfigurationModels.ERegConfiguration>().IfSome(configs => config.ERegConfiguration = configs);
                // Merged into the existing authentication object instead of assigned like the
                // other sections, so the object built from the main section is kept.
                _appConfiguration.GetSectionOption<AuthenticationConfiguration>().IfSome(configs => config.AuthenticationConfiguration.MergeWith(configs));
                _appConfiguration.GetSectionOption<UpdateConfiguration>().IfSome(configs => config.UpdateConfiguration = configs);
                _appConfiguration.GetSectionOption<WingesfarConfiguration>().IfSome(configs => config.WingesfarConfiguration = configs);
                _appConfiguration.GetSectionOption<TiConnectorConfiguration>().IfSome(configs => config.TiConnectorConfiguration = configs);
                return config;
            });
}
