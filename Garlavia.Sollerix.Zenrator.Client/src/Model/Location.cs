/*
 * Models a named site with an optional detail text and optional latitude and longitude, built
 * through its static factories. It reports validation through IDataErrorInfo, where LocationName
 * must contain a non-whitespace character, and IsValid applies the same check. Clone returns a
 * field-by-field copy, and Equals treats two locations as the same when their IDs match and their
 * names match ignoring case.
 */
using System;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using System.ComponentModel;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class Location : IDataErrorInfo, ICloneable, IEquatable<Location>
    {
        #region Private Member Variables
        /// <summary>
        /// Null means that no coordinate is set.
        /// </summary>
        private Nullable<double> _latitude = new Nullable<double>();
        private Nullable<double> _longitude = new Nullable<double>();
        #endregion

        public static Location CreateNewLocation()
        {
            return new Location();
        }
        public static Location CreateLocation(long id, string locationName, string detail, 
            Nullable<double> latitude, Nullable<double> longitude)
        {
            return new Location()
            {
                ID = id,
                LocationName = locationName,
                Detail = detail,
                Latitude = latitude,
                Longitude = longitude
            };
        }

        /// <summary>
        /// Protected, so code outside the class and its subclasses creates instances only through
        /// the static factories.
        /// </summary>
        protected Location()
        { }

        public long ID { get; set; }
        public string LocationName { get; set; }
        public string LocationNameLower
        {
            get
            {
                // ToLower uses the current culture. A null name stays null, so two unnamed
                // locations still compare equal in Equals.
                if (LocationName == null)
                    return null;

                return LocationName.ToLower();
            }
        }
        public string Detail { get; set; }
        public Nullable<double> Latitude
        {
            get
            {
                return _latitude;
            }
            set
            {
                _latitude = value;
            }
        }
        public Nullable<double> Longitude
        {
            get
            {
                return _longitude;
            }
            set
            {
                _longitude = value;
            }
        }

        #region IDataErrorInfo Members
        private static readonly string[] ValidatedProperties = { "LocationName" };
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }
        public Boolean IsValid
        {
            get
            {
                foreach (string property in ValidatedProperties)
                {
                    if (GetValidationError(property) != null)
                        return false;
                }
                return true;
            }
        }
        #endregion

        #region Validation
        private string GetValidationError(string propertyName)
        {
            // Any property other than LocationName is treated as valid and returns null.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;
            switch (propertyName)
            {
                case "LocationName":
                    error = ValidateLocationName();
                    break;
            }

            return error;
        }

        private string ValidateLocationName()
        {
            if (IsStringMissing(this.LocationName))
                return UIStrings.LocationID_LocationIDBlank;

            return null;
        }
        
        /// <summary>
        /// Null, empty and whitespace-only names all count as missing.
        /// </summary>
        static bool IsStringMissing(string value)
        {
            return
                String.IsNullOrEmpty(value) ||
                value.Trim() == String.Empty;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// MemberwiseClone copies every field. All the fields here are strings, longs or nullable
        /// doubles, so changing the copy's properties leaves the original unchanged.
        /// </summary>
        public object Clone()
        {
            return (Location)this.MemberwiseClone();
        }
        /// <summary>
        /// The explicit interface member forwards to the public Clone, so both return the same
        /// copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion

        #region IEquatable<Location> Members
        public bool Equals(Location other)
        {
            if (other == null)
                return false;

            // Equal only when the IDs match and the names match ignoring case. For example, "River
            // Site" and "river site" with the same ID are equal.
            return (
                LocationNameLower == other.LocationNameLower && 
                other.ID == this.ID );
        }
        #endregion
    }
}
