using System;
using System.Net;
using System.Web;
using System.Xml;

namespace Dradetro.TorveLin.Shapes.IO
{
    /// <summary>
    /// An interface class for using the Yahoo! Maps Geocoder.
    /// </summary>
    /// <remarks><para>
    /// <inheritdoc cref="GeocodingProvider" />
    /// </para><para>
    /// This geocoder provider uses the web service REST API.
    /// </para></remarks>
    public class YahooGeocoder : GeocodingProvider
    {
        /// <summary>
        /// Static, so setting the key on any instance changes it for every YahooGeocoder in the
        /// process.
        /// </summary>
        private static string _ApplicationID;

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        /// <param name="address">A <see cref="StreetAddress" /> to geocode.</param>
        /// <param name="isAddressOverwritten">
        /// True to overwrite any input information the <see cref="StreetAddress" /> already contains because it's
        /// <see cref="StreetAddress.StandardizedAddress"/> is not vaild.
        /// </param>
        /// <returns>True if the geocoder geocoded the address and set the <see cref="StreetAddress.Location" />.</returns>
        public override bool Geocode(StreetAddress address, bool isAddressOverwritten)
        {
            // The street, city and state are URL-encoded so that spaces, ampersands and similar
            // characters do not break the query string; the application ID is appended as it is.
            string geocodingURL = "http://local.yahooapis.com/MapsService/V1/geocode?appid=" + _ApplicationID +
                "&street=" + HttpUtility.UrlEncode(address.Address) +
                "&city=" + HttpUtility.UrlEncode(address.City) +
                "&state=" + HttpUtility.UrlEncode(address.State);

            XmlReader reader = null;
            WebResponse response = null;
            try
            {
                // Set up HTTP Request and get response
                XmlReaderSettings settings = new XmlReaderSettings();
                // These settings are built but not passed to XmlReader.Create, so the reader runs
                // with default settings.
                settings.CloseInput = true;
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                settings.IgnoreProcessingInstructions = true;
                response = WebRequest.Create(geocodingURL).GetResponse();
                reader = XmlReader.Create(response.GetResponseStream());

                // Parse response as XML
                Latitude resultLatitude = Latitude.Empty;
                Longitude resultLongitude = Longitude.Empty;
                // Any element in the response with a matching local name is read, whatever its
                // depth. If the same name appears more than once, the last value wins.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.LocalName)
                        {
                            case "Latitude":
                                // ReadElementContentAs moves the reader past the end tag, so the
                                // next Read skips a node. This can hide a sibling that comes right
                                // after it without whitespace.
                                resultLatitude = new Latitude(reader.ReadElementContentAsDouble());
                                break;
                            case "Longitude":
                                resultLongitude = new Longitude(reader.ReadElementContentAsDouble());                            
                                break;
                            case "Address":
                                string resultStreet = reader.ReadElementContentAsString();
                                // The response is always read in full; the address fields are
                                // written back only when overwriting was asked for.
                                if (isAddressOverwritten)
                                {
                                    address.Address = resultStreet;
                                }
                                break;
                            case "City":
                                string resultCity = reader.ReadElementContentAsString();
                                if (isAddressOverwritten)
                                {
                                    address.City = resultCity;
                                }
                                break;
                            case "State":
                                string resultState = reader.ReadElementContentAsString();
                                if (isAddressOverwritten)
                                {
                                    address.State = resultState;
                                }
                                break;
                            case "Zip":
                                string resultZip = reader.ReadElementContentAsString();
                                if (isAddressOverwritten)
                                {
                                    address.Zip = resultZip;
                                }
                                break;
                            case "Country":
                                string resultCountry = reader.ReadElementContentAsString();
                                if (isAddressOverwritten)
                                {
                                    address.Country = resultCountry;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // A node that is not an element is passed over by the loop's own Read.
                    }
                }

                // A location is set only when both coordinates were found. A single coordinate
                // leaves the address unchanged and the method returns false.
                if (resultLatitude.IsEmpty == false && resultLongitude.IsEmpty == false)
                {
                    address.Location = new Position(resultLatitude, resultLongitude);
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// Reverse geocoding is not supported by this provider.
        /// </summary>
        public override StreetAddress ReverseGeocode(Position location)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets or sets the Yahoo! Map's Web API Application Key.
        /// </summary>
        /// <remarks>
        /// This is only required when using the YahooGeocoder. This can be obtained using the advice found at
        /// <see href="http://developer.yahoo.com/faq/index.html"/> with the additional instruction that you select 
        /// etiher <see href="http://developer.yahoo.com/wsregapp/">REST</see> or 
        /// <see href="http://developer.yahoo.com/wsregapp/">SOAP</see> additional to 
        /// <see href="http://api.search.yahoo.com/">Flickr Web Services</see>.
        /// </remarks>
        public string ApplicationID
        {
            get
            {
                return _ApplicationID;
            }
            set
            {
                // Null is rejected, but an empty string is accepted.
                if (value == null)
                {
                    throw new ArgumentNullException(
                        "ApplicationID",
                        "The Yahoo! Maps Geocoding service is free to use, " +
                        "but it requires an application ID in order to function.  You can register for an ID online " +
                        "here: http://developer.yahoo.com/wsregapp");
                }

                _ApplicationID = value;
            }
        }
    }
}
