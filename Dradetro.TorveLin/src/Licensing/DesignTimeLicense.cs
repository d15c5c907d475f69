using System;

namespace Dradetro.TorveLin.Licensing {
    // This is a special license that can always be used at design time.
    internal sealed class DesignTimeLicense : PrireLinLicense {
        /// <summary>
        /// Passes a null key, the Enterprise platform, zero counts and DateTime.MinValue, so no key
        /// is read.
        /// </summary>
        internal DesignTimeLicense(int productID, Version version) : base(null, productID, PrireLinPlatform.Enterprise, version, 0, DateTime.MinValue, 0) { }
    }
}
