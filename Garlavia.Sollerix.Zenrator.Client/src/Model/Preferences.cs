namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    using System.Globalization;
    using System.Linq;
    using Garlavia.Sollerix.Zenrator.Client.DataAccess;
    using Garlavia.Sollerix.Zenrator.Client.Settings;

    /// <summary>
    /// Values are read from the system settings store once, in the constructor. Later changes to
    /// the store are not picked up by an existing instance.
    /// </summary>
    public class Preferences : System.ICloneable
    {
        public bool IsManualCalChecked { get; set; }
        public bool IsAutoCalChecked { get; set; }
        public int LanguageCol { get; set; }
        
        public const string AutoCalibrationKey = "AutoCalibrating";
        public const string LanguageSettingKey = "LanguageEnum";

        public const int EnglishLangCol = 0;// This is fixed on the sonde side, don't think it will ever change...
        public const ushort DBISOLangEnumID = 795; //This should also be treated as fixed on the sonde
        
        public Preferences()
        {
            loadPreferences();
        }

        /// <summary>
        /// This is the Kernel32 function for getting the language that the OS is currently set for.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern ushort GetUserDefaultUILanguage();

        #region Private Methods
        private int getLangFromOS()
        {
            // The LANGID is used as a culture ID, and only the two-letter code is kept, so every
            // English variant (1033 for example) becomes "en".
            CultureInfo currentCulture = CultureInfo.GetCultureInfo(GetUserDefaultUILanguage());
            string twoCharLang = currentCulture.TwoLetterISOLanguageName;

            // In this enumeration, strings holds two-letter codes and values holds the matching
            // language column at the same index.
            Garlavia.Sollerix.Zenrator.Common.TEnumeration temp = Garlavia.Sollerix.Zenrator.Client.Settings.GlobalSettings.Instance.ConfigParser.GetEnum(DBISOLangEnumID);


            // get the index of the iso language.
            int i = System.Array.IndexOf<string>(temp.strings, twoCharLang);

            // A language the configuration does not list falls back to the English column.
            if (i < 0)
                return EnglishLangCol;

            return temp.values[i]; //This is where the columns are...
        }

        private void loadPreferences()
        {
            //If the current preferences already have a language setting, select that.
            //Otherwise, check the OS to see what our preferred language translation is, and make that
            // the current override before performing the checks.
            if (SystemSettingsRepository.DoesKeyExist(LanguageSettingKey))
            {
            string language = SystemSettingsRepository.GetKeyValue(LanguageSettingKey);
                // int.Parse throws on a non-numeric stored value. There is no fallback to the OS
                // language here.
                LanguageCol = int.Parse(language);
            }
            else
            {
                LanguageCol = getLangFromOS();
            }

            if (SystemSettingsRepository.DoesKeyExist(AutoCalibrationKey))
            {
                string isAutoCal = SystemSettingsRepository.GetKeyValue(AutoCalibrationKey);
				// bool.Parse accepts only "True" or "False" (case-insensitive); any other text
				// throws.
				bool param = bool.Parse(isAutoCal);
                IsAutoCalChecked = param;
				// The two flags are always set as opposites.
				IsManualCalChecked = !param;
			}
            else
            {
                IsAutoCalChecked = false;
                IsManualCalChecked = true;
            }
        }
        #endregion

        /// <summary>
        /// Cloning the Preferences is used to handle situations where the user has changed the settings but
        /// doesn't want to save their changes. In this case we can throw away the current version and save
        /// them from needing to remember the previous settings. 
        /// </summary>
        public object Clone()
        {
            // This is a shallow copy, but every field is a value type, so the clone is fully
            // independent.
            return this.MemberwiseClone() as Preferences;
        }

        object System.ICloneable.Clone()
        {
            return Clone() as Preferences;
        }
    }
}
