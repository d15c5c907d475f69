/*
 * Represents a postal address as a LabeledMarker whose radius comes from a static default, with
 * address, city, state, zip and country held in fields whose setters raise a matching changed
 * event. Instances come from parts, from a comma-separated string, or through GeocodingProvider,
 * which either turns a position into an address or is handed this instance to geocode. ToString
 * joins the filled parts back into one line.
 */
using System;

using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Shapes.IO;

namespace Dradetro.TorveLin.Shapes
{
    public class StreetAddress : LabeledMarker
    {
        /// <summary>
        /// Shared by all instances and read each time a constructor runs; the
        /// DefaultRadiusStreetAddress setter keeps it above zero.
        /// </summary>
        private static Distance _DefaultRadius = Distance.FromMeters(50);
        private string _Address;
        private string _City;
        private string _Country;
        private string _State;
        private string _Zip;

        public event EventHandler AddressChanged;

        public event EventHandler CityChanged;

        public event EventHandler CountryChanged;

        public event EventHandler StateChanged;

        public event EventHandler ZipChanged;

        public StreetAddress()
            : base(Position.Invalid, _DefaultRadius)
        {
        }

        public StreetAddress(string completeAddress)
            : base(Position.Invalid, _DefaultRadius)
        {
            // A string without commas goes whole and untrimmed into Address. With commas, the
            // parts fill Address, City, State and Zip in order, trimmed: "1 Main St, Springfield,
            // IL, 62701" gives "1 Main St", "Springfield", "IL" and "62701". A fifth part is
            // ignored and Country is not set here. Fields are written directly, so no changed
            // events fire, and a null string throws from IndexOf.
            if (completeAddress.IndexOf(",") != -1)
            {
                string[] addressArray = completeAddress.Split(',');
                if (addressArray.Length > 0)
                {
                    _Address = addressArray[0].Trim();
                }
                if (addressArray.Length > 1)
                {
                    _City = addressArray[1].Trim();
                }
                if (addressArray.Length > 2)
                {
                    _State = addressArray[2].Trim();
                }
                if (addressArray.Length > 3)
                {
                    _Zip = addressArray[3].Trim();
                }
            }
            else
            {
                _Address = completeAddress;
            }
        }

        public StreetAddress(string address, string city, string state, string zip, string country)
            : this(Position.Invalid, address, city, state, zip, country)
        {
        }

        public StreetAddress(Position location, string address, string city, string state, string zip, string country)
            : base(location, _DefaultRadius)
        {
            _Address = address;
            _City = city;
            _State = state;
            _Zip = zip;
            _Country = country;
        }

        public static StreetAddress FromLocation(Position location)
        {
            return GeocodingProvider.Default.ReverseGeocode(location);
        }

        public static StreetAddress FromString(string address)
        {
            // The Address setter runs before anyone can subscribe, so its event reaches no
            // handler; the same instance is then passed to the default provider's Geocode and
            // returned.
            StreetAddress a = new StreetAddress();
            a.Address = address;
            GeocodingProvider.Default.Geocode(a);
            return a;
        }

        public void Geocode()
        {
            GeocodingProvider.Default.Geocode(this);
        }

        public void Geocode(GeocodingProvider provider)
        {
            // Unlike the parameterless overload, this one always passes true as the overwrite
            // flag.
            provider.Geocode(this, true);
        }

        public void Geocode(bool isAddressOverwritten)
        {
            GeocodingProvider.Default.Geocode(this, isAddressOverwritten);
        }

        public void Geocode(GeocodingProvider provider, bool isAddressOverwritten)
        {
            provider.Geocode(this, isAddressOverwritten);
        }

        protected virtual void OnAddressChanged()
        {
            if (AddressChanged != null)
            {
                AddressChanged(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCityChanged()
        {
            if (CityChanged != null)
            {
                CityChanged(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCountryChanged()
        {
            if (CountryChanged != null)
            {
                CountryChanged(this, EventArgs.Empty);
            }
        }

        protected virtual void OnStateChanged()
        {
            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        protected virtual void OnZipChanged()
        {
            if (ZipChanged != null)
            {
                ZipChanged(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            // Parts are added in the order address, city, state, zip, and state and zip only when
            // City is non-empty. Address "1 Main St", City "Springfield", State "IL", Zip "62701"
            // give "1 Main St, Springfield, IL  62701", with two spaces before the zip. Country is
            // never included, and when nothing is added the base ToString is returned.
            string str = null;
            if (!String.IsNullOrEmpty(_Address))
            {
                str = _Address;
            }
            if (!String.IsNullOrEmpty(_City))
            {
                if (str != null)
                {
                    str += ", ";
                }
                str += _City;
                if (!String.IsNullOrEmpty(_State))
                {
                    str += ", " + _State;
                }
                if (!String.IsNullOrEmpty(_Zip))
                {
                    str += "  " + _Zip;
                }
            }
            return (String.IsNullOrEmpty(str) ? base.ToString() : str);
        }

        public string Address
        {
            get
            {
                return _Address;
            }
            set
            {
                // The event fires whenever the stored value is null, even if the new value is null
                // too, or differs from it; setting null over a non-null value counts as a change
                // since Equals(null) is false.
                if ((_Address == null) || (!_Address.Equals(value)))
                {
                    _Address = value;
                    OnAddressChanged();
                }
            }
        }

        public string City
        {
            get
            {
                return _City;
            }
            set
            {
                if ((_City == null) || (!_City.Equals(value)))
                {
                    _City = value;
                    OnCityChanged();
                }
            }
        }

        public string Country
        {
            get
            {
                return _Country;
            }
            set
            {
                if ((_Country == null) || (!_Country.Equals(value)))
                {
                    _Country = value;
                    OnCountryChanged();
                }
            }
        }

        public static Distance DefaultRadiusStreetAddress
        {
            get
            {
                return _DefaultRadius;
            }
            set
            {
                // Only the numeric Value is checked, so a zero or negative radius is rejected
                // whatever its unit.
                if (value.Value <= 0.0)
                {
                    throw new ArgumentOutOfRangeException("DefaultRadius", "The default radius of a street address must be greater than zero.");
                }
                _DefaultRadius = value;
            }
        }

        public string State
        {
            get
            {
                return _State;
            }
            set
            {
                if ((_State == null) || (!_State.Equals(value)))
                {
                    _State = value;
                    OnStateChanged();
                }
            }
        }

        public string Zip
        {
            get
            {
                return _Zip;
            }
            set
            {
                if ((_Zip == null) || (!_Zip.Equals(value)))
                {
                    _Zip = value;
                    OnZipChanged();
                }
            }
        }

        public override int ZOrder
        {
            get
            {
                // A fixed 2000, the highest ZOrder among City, County, NationalPark and
                // StreetAddress.
                return 2000;
            }
        }
    }
}
