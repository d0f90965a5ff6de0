/*
 * Checks that ToStringProperties writes each item of a string list and leaves a null nested object
 * empty after its label, and that the string forms of MilaRoClientConfig and its authentication
 * section contain neither the client secret nor the login hash set here.
 */
using Milaro.Core.Helpers;
using Milaro.Functionalities.Models;
using Xunit;

namespace Milaro.Tests.Core;

/// <summary>
/// The settings dump that the start writes to the log.
/// </summary>
public class ConfigDumpTests
{
    /// <summary>
    /// Names starts with two items and Nested stays null, so one default instance covers both the
    /// list case and the missing nested case.
    /// </summary>
    private class Settings
    {
        public List<string> Names { get; set; } = new() { "first", "second" };
        public Settings Nested { get; set; }
    }

    [Fact]
    public void The_dump_lists_string_lists_prints_a_missing_nested_setting_as_empty_and_hides_the_secrets()
    {
        var dump = new ToStringProperties().GetPropertiesInStringOf(new Settings());

        Assert.Contains("first", dump);
        Assert.Contains("second", dump);
        Assert.Contains("Nested :", dump);

        var config = new MilaRoClientConfig();
        config.AuthenticationConfiguration.ClientSecret = "the-secret";
        config.AuthenticationConfiguration.LoginHash = "the-login-hash";
        Assert.DoesNotContain("the-secret", config.ToString() + config.AuthenticationConfiguration);
        Assert.DoesNotContain("the-login-hash", config.ToString() + config.AuthenticationConfiguration);
    }
}
