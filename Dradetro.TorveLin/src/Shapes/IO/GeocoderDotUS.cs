namespace Dradetro.TorveLin.Shapes.IO
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Web;

    /// <summary>
    /// The geocoding.us geocoder is a free geocoder that is used as the default geocoding
    /// provider.  You can either use the free service, or set the Username and Password
    /// properties in this class for more results per day if you have a username with
    /// <a href="http://geocoder.us">geocoding.us</a>.
    /// </summary>
    /// <remarks>
    /// <para>Note that the GeocoderDotUS is used as a default geocoder, but can be overridden
    /// on an application-by-application basis if the number of geocodes you need
    /// to use is higher than the free port allows.  In addition, a different geocoding
    /// service provider can be used to get better results.
    /// </para>
    /// </remarks>
    public class GeocoderDotUS : GeocodingProvider
    {
        /// <summary>
        /// Static, so the password belongs to the type, and every instance and every thread sees
        /// the value set last.
        /// </summary>
        private static string _Password = null;
        /// <summary>
        /// Static like the password. The anonymous or authenticated choice in Geocode depends only
        /// on whether this is null.
        /// </summary>
        private static string _Username = null;

        /// <summary>
        /// Constructs a version of the GeocoderDotUS that uses the anonymous geocoding
        /// pages, and quota enforcements may apply.  To specify a username and password,
        /// you should use the constructor version of this object that takes such values.
        /// </summary>
        public GeocoderDotUS()
        { }

        /// <summary>
        /// Constructs a version of the GeocoderDotUS that uses the authenticated geocoding
        /// pages of geocoding.us.  Note that the username and password are shared by all
        /// instances of this class.
        /// </summary>
        /// <param name="username">The username to use for a subscription with
        /// <a href="http://geocoder.us/">geocoding.us</a>.</param>
        /// <param name="password">The password to use for a subscription with
        /// <a href="http://geocoder.us/">geocoding.us</a>.</param>
        public GeocoderDotUS(string username, string password)
        {
            // Changes the shared credentials for all instances, including the one held by
            // GocodingProvider.Default.
            GeocoderDotUS._Username = username;
            // Takes effect for every later Geocode call on any instance, not just this one.
            GeocoderDotUS._Password = password;
        }

        /// <summary>
        /// Forward geocodes an address to obtain the latitude and longitude
        /// of the address from the geocoding.us web service provider.
        /// </summary>
        /// <param name="address">The <see cref="StreetAddress">StreetAddress</see>
        /// object that contains the known address fields.  The more other fields that are
        /// supplied (city, state, zip, address) the better and more accurate the results of
        /// the geocode will be.  Note that addresses outside the US will probably return a
        /// <b>False</b> result for this method.
        /// </param>
        /// <param name="isAddressOverwritten"><b>True</b> if you want this method to
        /// overwrite the address, city, state and zip fields of the <see
        /// cref="StreetAddress">StreetAddress</see> with the values returned by the service.
        /// This parameter will be ignored if its value is false.</param>
        /// <returns><b>True</b> if the <see cref="StreetAddress.Location">Location</see>
        /// was set from the service response; otherwise <b>False</b> indicates that
        /// the geocoding operation failed.</returns>
        public override bool Geocode(StreetAddress address, bool isAddressOverwritten)
        {
            string url;
            // Both credentials are copied to locals once, so the URL choice and the credential
            // block below use the same pair even if the static fields change during the call.
            string username = GeocoderDotUS._Username;
            string password = GeocoderDotUS._Password;
            // Only the username decides the endpoint, so a password with no username still goes to
            // the anonymous service.
            if (username == null)
            {
                // Only the Address field is required. A null Address is encoded as an empty value,
                // not rejected.
                url = "http://rpc.geocoder.us/service/csv?address=" +
                    HttpUtility.UrlEncode(address.Address);
            }
            else
            {
                url = "https://geocoder.us/member/service/csv/geocode?" +
                    "address=" + HttpUtility.UrlEncode(address.Address);
            }
            // The parts are joined with a bare comma and each part is encoded on its own. For
            // example "1 Main St", "Springfield", "IL" gives address=1+Main+St,Springfield,IL.
            if (!String.IsNullOrEmpty(address.City)) url += "," +
                HttpUtility.UrlEncode(address.City);
            if (!String.IsNullOrEmpty(address.State)) url += "," +
                HttpUtility.UrlEncode(address.State);
            if (!String.IsNullOrEmpty(address.Zip)) url += "," +
                HttpUtility.UrlEncode(address.Zip);
            // Declared outside the try so the finally block can reach the reader.
            Stream s = null;
            StreamReader streamReader = null;

            try
            {
                // Every failure from here on, including network errors, bad HTTP status and parse
                // errors, ends in the catch and returns false.
                WebRequest request = WebRequest.Create(url);
                if (username != null)
                {
                    request.Credentials = new NetworkCredential(username, password);
                    // Sends the credentials with the first request instead of waiting for an
                    // authentication challenge.
                    request.PreAuthenticate = true;
                }
                WebResponse response = request.GetResponse();
                s = response.GetResponseStream();
                streamReader = new StreamReader(s);
                // Only newlines are removed before splitting on commas, so one response line
                // becomes the field array. Any text field that contains a comma moves the later
                // indexes.
                string[] values = streamReader.ReadToEnd().Replace("\n", "").Split(',');

                // Index 0 is read as latitude and index 1 as longitude, using the invariant
                // culture so a culture that writes decimal commas does not misread values like
                // "38.89". A short or non-numeric reply throws, and Geocode returns false.
                address.Location = new Position(values[0], values[1], CultureInfo.InvariantCulture);
                // Location is already set at this point, so if reading the text fields fails
                // below, the method returns false with the new Location kept.
                if (isAddressOverwritten)
                {
                    // Indexes 2 to 5 are read in order as address, city, state and zip.
                    address.Address = values[2];
                    address.City = values[3];
                    address.State = values[4];
                    address.Zip = values[5];
                }
                return true;
            }
            catch
            {
                // Every exception is swallowed, so callers only get false and no reason.
                return false;
            }
            finally
            {
                // Closing the reader also closes the response stream it wraps.
                if (streamReader != null) streamReader.Close();
            }
        }

        /// <summary>
        /// Reverse geocoding is not supported by this provider.
        /// </summary>
        /// <param name="location">A <see cref="Position">Position</see> object that at a
        /// minimum contains the <see cref="Position.Latitude">Latitude</see> and 
        /// <see cref="Position.Longitude">Longitude</see> values of the point that is to be
        /// reverse geocoded.</param>
        /// <returns>Never returns.</returns>
        /// <exception cref="System.NotImplementedException">Always thrown because the
        /// service doesn't yet support return values for Reverse Geocoding.</exception>
        public override StreetAddress ReverseGeocode(Position location)
        {
            // Always throws, so callers cannot rely on the base type for reverse geocoding when
            // this provider is the default.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Contains the value of the password property in the <a href="http://geocoder.us/">geocoding.us</a>
        /// account used for geocoding.  The value is shared by all instances of this class.
        /// </summary>
        /// <value>A string with the password that is to be used to authenticate
        /// a <a href="http://geocoder.us/">geocoding.us</a> account, allowing for an
        /// increased number of geocodes per day.</value>
        public string Password
        {
            get { return _Password; }
            // Writes the static field, so it changes the password for every instance.
            set { _Password = value; }
        }

        /// <summary>
        /// Contains the value of the user name specified in the <a href="http://geocoder.us/">geocoding.us</a>
        /// account used for geocoding.  The value is shared by all instances of this class.
        /// </summary>
        /// <value>A string with the username that is to be used to authenticate
        /// a <a href="http://geocoder.us/">geocoding.us</a> account, allowing for an
        /// increased number of geocodes per day.</value>
        public string Username
        {
            get { return _Username; }
            // Setting this to non-null switches every instance to the authenticated endpoint.
            set { _Username = value; }
        }
    }
}
