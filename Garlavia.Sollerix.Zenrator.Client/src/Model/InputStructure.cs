/*
 * Wraps one device input definition for display. The TInput constructor resolves the name and unit
 * string indexes through UIStrings, casts the raw data type to DataType, copies the precision,
 * limits and current value, and keeps the source in Input. The parameterless constructor leaves
 * every member for the caller to set.
 */
using System;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Common;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class InputStructure
    {
        public InputStructure() { }
        public InputStructure(TInput input)
        {
            Name = UIStrings.GetDeviceString(input.inputDescStrIndex);
            Unit = UIStrings.GetDeviceString(input.inputUnitStrIndex);
            DataType = (DataType)input.dataType;
            Precision = input.precision;
            Min = input.minVal;
            Max = input.maxVal;
            Value = input.inputVal;
            this.Input = input;
        }

        public string Name { get; set; }
        public string Unit { get; set; }
        public DataType DataType { get; set; }
        public Byte Precision { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public TInput Input { get; set; }
        public TValue Value { get; set; }
    }
}
