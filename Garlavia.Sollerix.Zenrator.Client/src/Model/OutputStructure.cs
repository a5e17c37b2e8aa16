/*
 * Wraps one device result for display. The TResult constructor resolves the description and unit
 * string indexes through UIStrings, casts the raw data type to DataType, and copies the precision
 * and value. The parameterless constructor leaves every member for the caller to set.
 */
using System;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Common;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class OutputStructure
    {
        public OutputStructure() { }
        public OutputStructure(TResult res)
        {
            Description = UIStrings.GetDeviceString(res.descStrIndex);
            Units = UIStrings.GetDeviceString(res.unitStrIndex);
            DataType = (DataType)res.dataType;
            Precision = res.precision;
            Value = res.resultVal;
        }

        public string Description { get; set; }
        public string Units { get; set; }
        public DataType DataType { get; set; }
        public Byte Precision { get; set; }
        public TValue Value { get; set; }
    }
}
