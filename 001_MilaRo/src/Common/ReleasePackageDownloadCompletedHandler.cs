/*
 * Callback reporting how a package download ended: cancellation flag and any error.
 */
using System;

namespace MilaRo.Common
{
    public delegate void ReleasePackageDownloadCompletedHandler(bool cancelled, Exception error);
}
