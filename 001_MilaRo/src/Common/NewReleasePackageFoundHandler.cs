/*
 * Callback receiving the version string of a found release package.
 */
namespace MilaRo.Common
{
    public delegate void NewReleasePackageFoundHandler(string version);
}
