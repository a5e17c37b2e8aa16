/*
 * Models an office with a name and a detail text, built through its static factories. It reports
 * validation through IDataErrorInfo, where OfficeName must contain a non-whitespace character, and
 * IsValid applies the same check. Clone returns a field-by-field copy, and Equals treats two
 * offices as the same when their IDs match and their names match ignoring case.
 */
using System;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using System.ComponentModel;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class Office : IDataErrorInfo, ICloneable, IEquatable<Office>
    {
        public static Office CreateNewOffice()
        {
            return new Office();
        }

        public static Office CreateOffice(long id, string officeName, string detail)
        {
            return new Office()
            {
                ID = id,
                OfficeName = officeName,
                Detail = detail
            };
        }

        /// <summary>
        /// Protected, so code outside the class and its subclasses creates instances only through
        /// the static factories.
        /// </summary>
        protected Office()
        { }

        public long ID { get; set; }
        public string OfficeName { get; set; }
        public string OfficeNameLower 
        { 
            get
            {
                // ToLower uses the current culture. A null name stays null, so two unnamed offices
                // still compare equal in Equals.
                if (OfficeName == null)
                    return null;

                return OfficeName.ToLower();
            }
        }
        public string Detail { get; set; }

        #region IDataErrorInfo Members
        private static readonly string[] ValidatedProperties = { "OfficeName" };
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
            // Any property other than OfficeName is treated as valid and returns null.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;
            switch (propertyName)
            {
                case "OfficeName":
                    error = ValidateOfficeName();
                    break;
            }

            return error;
        }

        private string ValidateOfficeName()
        {
            if (IsStringMissing(this.OfficeName))
                return UIStrings.OfficeID_OfficeIDBlank;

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
        /// MemberwiseClone copies the ID, the name and the detail. Because these are a long and two
        /// strings, changing the copy's properties leaves the original unchanged.
        /// </summary>
        public object Clone()
        {
            return (Office)this.MemberwiseClone();
        }
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion

        #region IEquatable<Office> Members
        public bool Equals(Office other)
        {
            if (other == null)
                return false;

            // Equal only when the IDs match and the names match ignoring case. For example, "Main
            // Office" and "MAIN OFFICE" with the same ID are equal, but the same name with
            // different IDs is not.
            return (
                OfficeNameLower == other.OfficeNameLower &&
                other.ID == this.ID);
        }
        #endregion
    }
}
