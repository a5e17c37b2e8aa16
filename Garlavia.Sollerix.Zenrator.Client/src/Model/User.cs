namespace Garlavia.Sollerix.Zenrator.Client.Model {
    using System;
    using System.ComponentModel;
    using Garlavia.Sollerix.Zenrator.Client.ConfigFile;

    /// <summary>
    /// A Viewmodel for a user's ID
    /// </summary>
    public class User : IDataErrorInfo, ICloneable, IEquatable<User> {

        /// <summary>
        /// Initializes an instance of the <see cref="User"/> class
        /// </summary>
        protected User() {
        }

        /// <summary>
        /// Property names checked by IsValid. Adding a name here also needs a case in
        /// GetValidationError's switch; otherwise that property always passes.
        /// </summary>
        private static readonly string[] ValidatedProperties = { "UserName" };

        #region UI Stuff

        /// <summary>
        /// creates a new instance of the <see cref="User"/> class 
        /// </summary>
        /// <returns>a new instance of the <see cref="User"/> class</returns>
        public static User CreateNewUser() {
            // The constructor is protected, so instances come from these factories. The new user's
            // UserName is null, which fails validation until it is set.
            return new User();
        }

        /// <summary>
        /// creates a new instance of the <see cref="User"/> class
        /// </summary>
        /// <param name="id">the user ID to set</param>
        /// <param name="userName">the userName to set</param>
        /// <returns>a new instance of the <see cref="User"/> class</returns>
        public static User CreateUser(long id, String userName) {
            return new User { ID = id, UserName = userName };
        }

        #endregion

        #region Metadata
        /// <summary>
        /// Gets or sets the User's ID
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Gets or sets the user's name.
        /// </summary>
        public String UserName { get; set; }

        /// <summary>
        /// a convenience method for obtaining the lower case version of the user's name.
        /// </summary>
        public String UserNameLower {
            get {
                // ToLower uses the current culture, so the case-insensitive match in Equals
                // depends on that culture.
                return (this.UserName != null) ? this.UserName.ToLower() : null;
            }
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <returns>An error message indicating what is wrong with this object. The default is an empty string ("").</returns>
        String IDataErrorInfo.Error {
            // Always null: errors are only reported per property, through the indexer.
            get { return null; }
        }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <returns>The error message for the property. The default is an empty string ("").</returns>
        /// <param name="propertyName">The name of the property whose error message to get. </param>
        String IDataErrorInfo.this[String propertyName] {
            get { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// gets whether the current instance is valid or not.
        /// </summary>
        public bool IsValid {
            get {
                // Returns false at the first listed property that has an error.
                foreach (String property in ValidatedProperties) {
                    if ((GetValidationError(property) != null)) {
                        return false;
                    }
                }

                return true;
            }
        }

        #endregion

        /// <summary>
        /// Does the real validation routine for each property in <see cref="User"/>
        /// </summary>
        /// <param name="propertyName">the property name to validate</param>
        /// <returns>If there is no Validation Error than null, otherwise the propertyName with the Validation Error</returns>
        private String GetValidationError(String propertyName) {
            // A property not listed in ValidatedProperties yields null, so bindings on it never
            // show an error.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0) {
                return null;
            }

            String error = null;

            switch (propertyName) {
                case "UserName":
                    error = this.ValidateUserName();
                    break;
            }

            return error;
        }

        /// <summary>
        /// Validates the <see cref="UserName"/> property.
        /// </summary>
        /// <returns>A validation error message or null for success.</returns>
        private String ValidateUserName() {
            if (IsStringMissing(this.UserName)) {
                return UIStrings.UserID_UserIDBlank;
            }
            return null;
        }

        #region Static Helpers

        private static Boolean IsStringMissing(String value) {
            // A whitespace-only name such as "   " also counts as missing.
            return (String.IsNullOrEmpty(value) || value.Trim() == String.Empty);
        }

        #endregion

        #region ICloneable

        public object Clone() {
            // This is a shallow copy. The fields are a long and an immutable string, so editing
            // the clone leaves the original unchanged.
            return this.MemberwiseClone() as User;
        }

        object ICloneable.Clone() {
            return Clone() as User;
        }

        #endregion

        #region IEquatable

        /// <summary>
        /// UserName is compared without regard to case, but ID must match exactly. Two users with
        /// null names and the same ID are equal.
        /// </summary>
        public bool Equals(User other) {
            if (other == null) { return false; }
            if (this.UserNameLower == other.UserNameLower && other.ID == this.ID) {
                return true;
            }

            return false;
        }
        #endregion
    }
}
