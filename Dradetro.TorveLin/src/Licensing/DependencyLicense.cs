/*
 * A license for a product and version with a null key, Enterprise platform, zero IDs and
 * DateTime.MinValue expiration.
 */
using System;

namespace Dradetro.TorveLin.Licensing
{
    internal sealed class DependencyLicense : PrireLinLicense
    {
        internal DependencyLicense(int productID, Version version)
            : base(null, productID, PrireLinPlatform.Enterprise, version, 0, DateTime.MinValue, 0)
        {
        }
    }
}
