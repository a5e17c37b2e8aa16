/*
 * WPF validation rule that parses the input as a uint and checks it against an inclusive Min to
 * Max range. It returns localized messages for empty input, parse errors and out-of-range values.
 */
using System;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.ValidationRules
{
    public class NumericValueRangeRule : ValidationRule
    {
        public uint Min { get; set; }
        public uint Max { get; set; }

        public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo)
        {
            uint i = 0;
            try
            {
                string stringValue = (string)value;
                if (stringValue.Length > 0)
                {
                    // An input of -1 or 4294967296 throws OverflowException and 1.5 throws
                    // FormatException; both go to the catch and are reported as illegal
                    // characters.
                    i = uint.Parse(stringValue);
                }
                else
                {
                    return new ValidationResult(false, ConfigFile.UIStrings.CommModule_YouMustEnterAValue);
                }
            }
            catch (Exception ex)
            {
                return new ValidationResult(false, String.Format(ConfigFile.UIStrings.CommModule_IllegalCharacters, ex.Message));
            }

            // don't validate
            if (Max == 0 && Min == 0)
                return new ValidationResult(true, null);

            // Both bounds are inclusive: with Min=1 and Max=100, 0 and 101 fail while 1 and 100
            // pass. A range of exactly 0 to 0 cannot be enforced, because it turns checking off.
            if ((i < Min) || (i > Max))
            {
                return new ValidationResult(false, 
                    string.Format(ConfigFile.UIStrings.CommModule_PleaseEnterAValueBetween, Min, Max));
            }

            return new ValidationResult(true, null);
        }
    }
}
