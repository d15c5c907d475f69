namespace Dradetro.TorveLin.Shapes.IO
{
    using System;
    using System.Resources;
    using Dradetro.TorveLin;

    /// <summary>
    /// Serves as a base class for geocoding provider implementations that do both forward (address to
    /// location) and reverse (location to address) geocoding.  This class is abstract, but a default
    /// implementation provides both forward and reverse geocoding, even though this default value can
    /// be changed at runtime.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This framework uses the <b>Proxy Design Pattern</b> to provide you this extensible geocoding
    /// framework.  To use your own geocoding provider, you should create a derived class that inherits
    /// from this class, implementing the <see
    /// cref="Geocode(StreetAddress, bool)">Geocode</see> and <see
    /// cref="ReverseGeocode">ReverseGeocode</see> methods.
    /// <example>
    /// <code>
    /// // This class declaration provides an example of a geocoding class for doing
    /// // address to location geocoding.
    /// public class ExampleClass : GeocodingProvider
    /// {
    ///     // This method provides the specific implementation for this example geocoder.  If you
    ///     // have another web service other than microsoft.com/MapPoint/ (for example, if you are
    ///     // trying to implement geocoding using Yahoo! Map Exchange, MapQuest, a local provider,
    ///     // etc.) then this method can be replaced with whatever is appropriate to call the
    ///     // other service here.  For example, this addresses the MapPoint geocoding service:
    ///     public override bool Geocode(StreetAddress address, bool isAddressOverwritten)
    ///     {
    ///         // Construct the URL to send to the Microsoft server...
    ///         string url = "http://staging.mappoint.net/standard-30/mappoint.asmx/Find?iView=0" +
    ///                      "&such=" + System.Web.HttpUtility.UrlEncode(address.Address);
    ///         if (!System.String.IsNullOrEmpty(address.City)) url += "," + 
    ///             System.Web.HttpUtility.UrlEncode(address.City);
    ///         if (!System.String.IsNullOrEmpty(address.State)) url += "," +
    ///             System.Web.HttpUtility.UrlEncode(address.State);
    ///         if (!System.String.IsNullOrEmpty(address.Zip)) url += "," +
    ///             System.Web.HttpUtility.UrlEncode(address.Zip);
    ///         // Parse the returned XML tags for the corresponding lat/long information and
    ///         // the hi/lo bounds...
    ///     }
    /// }
    /// </code>
    /// </example>
    /// </para>
    /// </remarks>
    public abstract class GeocodingProvider
    {
        /// <summary>
        /// Created when the type is first used, so a process that never changes Default geocodes
        /// through GeocoderDotUS without credentials.
        /// </summary>
        private static GeocodingProvider _Default = new GeocoderDotUS();

        /// <summary>
        /// By default, the geocoding provider doesn't supply logins or passwords to the
        /// geocoding.us web service, and initializes to the vanilla geocoder at
        /// http://rpc.geocoder.us.  To use the authenticated geocoding.us geocoding server
        /// (and thereby use the paid subscription for more geocodes per day), you can assign
        /// your subscription Username and Password to the <see
        /// cref="GeocoderDotUS.Username">Username</see> and <see
        /// cref="GeocoderDotUS.Password">Password</see> properties of the GeocoderDotUS class
        /// before you request a geocode.
        /// </summary>
        /// <value>GeocodingProvider that is currently being used by the TorveLin.
        /// If you do not require the specialized geocoding behaviors of a provider you derived that
        /// built on GeocodingProvider, you can leave this value at the default and allow the
        /// TorveLin to use it for geocoding.</value>
        public static GeocodingProvider Default
        {
            // Shared by the whole process, so a change made by one caller affects every later
            // geocode that goes through Default.
            get { return _Default; }
            set
            {
                // Null is refused here so that callers can use Default without checking it first.
                if (value == null) throw new ArgumentNullException("Default",
                    "The default geocoding provider cannot be null.");
                // Replacing the provider has no effect on a call already running on the old
                // instance.
                _Default = value;
            }
        }

        /// <summary>
        /// Given an address, geocode with the service provider to get the latitude and
        /// longitude from a provider's site.</summary>
        /// <param name="address">A <see cref="StreetAddress">StreetAddress</see> object
        /// used to request the geocoding data using the underlying geocoding service provider.
        /// </param>
        /// <param name="isAddressOverwritten">When geocoding is successful, the Location of
        /// the <see cref="StreetAddress">StreetAddress</see> object is typically updated.
        /// In addition, complete address information will be overwritten into the
        /// address if this parameter is set to <b>True</b> and the provider supports it.</param>
        /// <returns>Boolean <b>True</b> if the geocoding was successful, and <b>False
        /// otherwise</b>.</returns>
        public abstract bool Geocode(StreetAddress address, bool isAddressOverwritten);

        /// <summary>
        /// A convenience method to provide forward geocoding but without overwriting
        /// address information.</summary>
        /// <param name="address">A <see cref="StreetAddress">StreetAddress</see> object
        /// used to request the geocoding data using the underlying geocoding service provider.
        /// </param>
        /// <returns>Boolean <b>True</b> if the geocoding was successful, and <b>False
        /// otherwise</b>.</returns>
        public bool Geocode(StreetAddress address)
        {
            // Never overwrites the address fields; only the Location can change.
            return Geocode(address, false);
        }

        /// <summary>
        /// Performs a reverse geocode of a given location (latitude and longitude) to obtain
        /// an address that best matches those coordinates.
        /// </summary>
        /// <param name="location">A <see cref="Position">Position</see> value that contains
        /// the latitude and longitude to be reverse geocoded.  This parameter should be non-zero.
        /// </param>
        /// <returns>A <see cref="StreetAddress">StreetAddress</see> object that contains
        /// the best-matching address for the coordinates supplied in the location parameter.</returns>
        public abstract StreetAddress ReverseGeocode(Position location);
    }
}
