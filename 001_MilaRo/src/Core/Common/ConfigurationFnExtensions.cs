using Microsoft.Extensions.Configuration;
using LanguageExt;
using static LanguageExt.Prelude;

namespace Milaro.Core.Common;

public static class ConfigurationFnExtensions
{
    /// <summary>
    /// Binds the section named after the type; None when the settings have no such section.
    /// </summary>
    public static Option<T> GetSectionOption<T>(this IConfiguration configuration)
    {
        var section = configuration.GetSection(typeof(T).Name);
        return section.Exists() ? Optional(section.Get<T>()) : None;
    }
}
