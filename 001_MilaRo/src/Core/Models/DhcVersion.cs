using System.Diagnostics;
using System.Reflection;
using LanguageExt;
using LanguageExt.Common;
using static LanguageExt.Prelude;

namespace Milaro.Core.Models;

public class DhcVersion : IComparable
{
    private readonly string _versionStr;
    private readonly Version _version;
    private readonly string _remainder;

    /// <summary>
    /// Represents a version number of the DHC. It can be either just an old-style three-point version string, or a
    /// three point version string followed by any arbitrary string (the remainder should conform to SemVer 2.0
    /// "pre-release version"
    /// </summary>
    /// <remarks>
    /// This type is used for comparing and want a version to the checked for updates.
    /// Given two version strings v1 and v2, then
    ///  -  v1 > v2 iff calling DhcVersion#Of(v1) > DhcVersion#Of(v2)
    ///  -  v1 < v2 iff calling DhcVersion#Of(v1) < DhcVersion#Of(v2)
    ///  -  v1 = v2 iff calling DhcVersion#Of(v1).equals(DhcVersion#Of(v2))
    /// </remarks>
    /// <param name="versionStrNormalized"></param>
    /// <param name="remainder"></param>
    /// <param name="version"></param>
    private DhcVersion(string versionStrNormalized, string remainder, Version version)
    {
        _remainder = remainder;
        _version = version;
        // Equality and ToString use this string, e.g. 1.2.3 with remainder rc1 gives 1.2.3-rc1.
        _versionStr = remainder == null ? versionStrNormalized : versionStrNormalized + "-" + remainder;
    }

    public static bool operator <(DhcVersion v1, DhcVersion v2)
    {
        // When the numeric parts match, a version without remainder is the greater, and remainders
        // compare ordinally: 1.2.3-rc1 < 1.2.3, and rc10 < rc2.
        if (v1._remainder != null || v2._remainder != null)
        {
            if (v1._version.CompareTo(v2._version) == 0)
            {
                if (v1._remainder == null) return false;
                if (v2._remainder == null) return true;
                return string.Compare(v1._remainder, v2._remainder, StringComparison.Ordinal) < 0;
            }
        }

        return v1._version.CompareTo(v2._version) < 0;
    }

    /// <summary>
    /// Greater means neither less nor equal.
    /// </summary>
    public static bool operator >(DhcVersion v1, DhcVersion v2) =>
        !(v1 < v2) && !Equals(v1, v2);

    public override string ToString() => _versionStr;

    protected bool Equals(DhcVersion other)
    {
        return _versionStr == other._versionStr;
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((DhcVersion)obj);
    }

    public override int GetHashCode()
    {
        // Hashes the numeric part only; equal strings always share it.
        return _version != null ? _version.GetHashCode() : 0;
    }

    private static (string versionStr, string remainder) NormalizeString(string versionStr)
    {
        // Splits on every hyphen and joins the rest without them: 1.2.3-beta-2 gives remainder
        // beta2.
        var components = versionStr.Split("-");
        return (components[0], components.Length > 1 ? string.Concat(components.Skip(1)) : null);
    }

    /// <summary>
    /// Never throws; any parse failure comes back as Left.
    /// </summary>
    public static Either<Exception, DhcVersion> Of(string versionStr)
    {
        return Try(() =>
        {
            var (version, remainder) = NormalizeString(versionStr);
            // System.Version needs two to four numeric parts, so 1 or 1.2.x fails here.
            var parsedVersion = new Version(version);
            return new DhcVersion(version, remainder, parsedVersion);
        }).ToEither();
    }

    /// <summary>
    /// Reads the entry assembly's file version; any failure there is returned as Left.
    /// </summary>
    public static Either<Exception, DhcVersion> Current() => 
        Try(() => FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location))
            .ToEither()
            .Bind(info => Of(info.FileVersion));

    /// <summary>
    /// Returns 0 when equal; otherwise obj must be a DhcVersion for the cast.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (Equals(this, obj))
        {
            return 0;
        }

        return this < (DhcVersion)obj ? -1 : 1;
    }
}
