/*
 * Describes a measured parameter: its ID, localized name, abbreviation and units, its value
 * ranges, its access level, and a minimum and maximum Y scale. Factories build it from explicit
 * values, from an ID looked up through GlobalSettings.Instance.ConfigParser, or from a raw
 * TParameter. The TParameter path derives the Y scale from the range extremes and then lets stored
 * system settings override it. The 16-bit ID also carries flags and indexes, which the static
 * helpers and the matching instance properties decode. Two parameters are equal when their IDs
 * match.
 */
using System;
using System.Collections.Generic;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class Parameter
    {
        public static Parameter CreateParameter(UInt16 id, string name, string units, double minYScale, double maxYScale)
        {
            return new Parameter()
            {
                ID = id,
                Name = name,
                Units = units,
                MaxYScale = maxYScale,
                MinYScale = minYScale
            };
        }
        public static Parameter CreateParameter(UInt16 parameterID)
        {
            TParameter param = new TParameter();
            // ID 0 is never looked up. It produces a notes entry with the notes caption as its
            // name and abbreviation, empty units, user access and a zero scale. A non-zero ID that
            // the parser does not find returns null.
            if (parameterID > 0)
            {
                bool parameterIsFound = GlobalSettings.Instance.ConfigParser.GetParameter(parameterID, ref param);
                if (parameterIsFound)
                {
                    return CreateParameter(param);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                Parameter p = new Parameter();
                p.Name = UIStrings.Calibration_Notes;
                p.Units = String.Empty;
                p.ID = 0;
                p.AccessLevel = AccessConfiguration.UserAccess;
                p.MaxYScale = 0;
                p.MinYScale = 0;
                p.NameAbbreviation = UIStrings.Calibration_Notes;
                return p;
            }
        }
        public static Parameter CreateParameter(TParameter param)
        {
            Parameter p = new Parameter();
            p.ID = param.parameterID;
            p.Name = UIStrings.GetDeviceString(param.nameStringIndex);
            p.NameAbbreviation = UIStrings.GetDeviceString(param.abbreviationStringIndex);
            p.Units = UIStrings.GetDeviceString(param.unitStringIndex);
            p.Ranges = CreateRanges(param.noOfRanges, param.ranges);
            p.AccessLevel = (AccessConfiguration)param.accessConfiguration;

            // Without ranges, both scales stay 0 unless a stored setting below supplies them. For
            // example, ranges [0, 50] and [-5, 100] give MinYScale -5 and MaxYScale 100.
            if (p.RangeCount > 0)
            {
                p.MaxYScale = GetMaxVal(p.Ranges);
                p.MinYScale = GetMinVal(p.Ranges);
            }

            // Stored values under keys such as MaxScale_12 and MinScale_12 (for ID 12) replace the
            // range-derived scale. Double.Parse reads them with the current culture and throws
            // FormatException if the text is not a number.
            string key = String.Format("{0}_{1}", "MaxScale", p.ID);
            if (SystemSettingsRepository.DoesKeyExist(key))
            {
                p.MaxYScale = Double.Parse(SystemSettingsRepository.GetKeyValue(key));
            }
            key = String.Format("{0}_{1}", "MinScale", p.ID);
            if (SystemSettingsRepository.DoesKeyExist(key))
            {
                p.MinYScale = Double.Parse(SystemSettingsRepository.GetKeyValue(key));
            }
            
            return p;
        }

        public UInt16 ID { get; set; }
        public string Name { get; set; }
        public string NameAbbreviation { get; set; }
        public string Units { get; set; }
        public double MinYScale { get; set; }
        public double MaxYScale { get; set; }
        public List<Range> Ranges { get; set; }
        public byte RangeCount
        {
            get
            {
                if (Ranges != null)
                    return (byte)Ranges.Count;
                return 0;
            }
        }
        public int Status { get; set; }
        public AccessConfiguration AccessLevel { get; set; }

        public bool LoggingEnabled
        {
            get 
            {
                return IsLoggingEnabled(this.ID);
            }
        }
        public bool RawReadingEnabled
        {
            get 
            {
                return IsRawReadingEnabled(this.ID);
            }
        }
        public UInt16 Category
        {
            get
            {
                return GetCategory(this.ID);
            }
        }
        public byte Number
        {
            get
            {
                return GetNumber(this.ID);
            }
        }
        
        /// <summary>
        /// Bit 15 of the ID enables logging and bit 14 enables raw readings. Bits 4 to 13 hold the
        /// category and bits 0 to 3 the number. For example, 0xC123 has both flags set, category 18
        /// and number 3.
        /// </summary>
        public static bool IsLoggingEnabled(UInt16 parameterID)
        {
            if (0x8000 != (parameterID & 0x8000))
                return false;
            return true;
        }
        public static bool IsRawReadingEnabled(UInt16 parameterID)
        {
            if (0x4000 != (parameterID & 0x4000))
                return false;
            return true;
        }
        public static UInt16 GetCategory(UInt16 parameterID)
        {
            return (UInt16)((parameterID & 0x3FF0) >> 4);
        }
        public static byte GetNumber(UInt16 parameterID)
        {
            return (byte)(parameterID & 0x000F);
        }

        /// <summary>
        /// Returns the first range whose inclusive bounds contain the value, so with overlapping
        /// ranges the earlier one wins, and returns null when none matches. Ranges must be set
        /// before calling.
        /// </summary>
        public Range GetRange(float value)
        {
            for (int i = 0; i < Ranges.Count; i++)
            {
                if (value >= Ranges[i].Min && value <= Ranges[i].Max)
                {
                    return Ranges[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Reads the first rangesCount entries of the array, which must hold at least that many. A
        /// count of 0 gives an empty list.
        /// </summary>
        public static List<Range> CreateRanges(byte rangesCount, TRange[] ranges)
        {
            List<Range> list = new List<Range>();

            for (byte locCount = 0; locCount < rangesCount; locCount++)
            {
                Range r = new Range();
                r.Max = ranges[locCount].maxVal;
                r.Min = ranges[locCount].minVal;
                r.Precision = ranges[locCount].precision;
                list.Add(r);
            }
            return list;
        }

        /// <summary>
        /// Called only when at least one range exists. On an empty list this would return
        /// double.MaxValue, and GetMaxVal would return double.MinValue.
        /// </summary>
        private static double GetMinVal(List<Range> list)
        {
            double maxVal = double.MaxValue;
            foreach (Range r in list)
            {
                if (r.Min < maxVal)
                    maxVal = r.Min;
            }
            return maxVal;
        }
        private static double GetMaxVal(List<Range> list)
        {
            double minVal = double.MinValue;
            foreach (Range r in list)
            {
                if (r.Max > minVal)
                    minVal = r.Max;
            }
            return minVal;
        }

        #region Object Overrides
        /// <summary>
        /// Equality depends on the ID alone, so two parameters with different names but the same ID
        /// are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            Parameter p = obj as Parameter;
            if (p == null)
                return false;

            return (this.ID == p.ID);
        }
        #endregion
    }
}
