/*
 * WPF validation rule that parses the input string as a float and checks it against an inclusive
 * Min to Max range. It reports empty input, parse failures and out-of-range values with localized
 * messages from UIStrings.
 */
using System;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.ValidationRules
{
    public class FloatingPointValueRangeRule : ValidationRule
    {
        public float Min { get; set; }
        public float Max { get; set; }

        public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo)
        {
            float fPointValue = 0.0f;

            try
            {
                // A non-string value makes the cast throw, and a null value makes the Length check
                // throw; both end in the illegal-characters result that carries the exception
                // message.
                string stringValue = (string)value;
                if (stringValue.Length > 0)
                {
                    // float.Parse uses the current thread culture rather than the cultureInfo
                    // argument, so the accepted decimal separator follows the user's regional
                    // settings.
                    fPointValue = float.Parse(stringValue);
                }
                else
                {
                    return new ValidationResult(false, ConfigFile.UIStrings.CommModule_YouMustEnterAValue);
                }

            }
            catch (Exception ex)
            {
                return new ValidationResult(false, string.Format(ConfigFile.UIStrings.CommModule_IllegalCharacters, ex.Message));
            }

            // Range checking is off when Min and Max are both zero, so with default values any
            // parsable number passes. With Min=0 and Max=10, the rule rejects 10.5 but accepts 10.
            if (Max == 0 && Min == 0)
                return new ValidationResult(true, null);

            if ((fPointValue < Min) ||
                (fPointValue > Max))
            {
                return new ValidationResult(false, string.Format(ConfigFile.UIStrings.CommModule_PleaseEnterAValueBetween, Min, Max));
            }

            return new ValidationResult(true, null);

        }
    }
}
