/*
 * Wraps a device input for editing. The constructor copies the raw value out of the TValue into
 * the field that fits the input's data type, and the edit properties then change those fields,
 * each raising PropertyChanged and then InputChanged. For ParameterID inputs, Value1 and
 * CurrentlySelectedParameter are two views of one ID: the parameter is derived lazily from Value1
 * and cached, and the cache is cleared whenever Value1 changes.
 */
using System;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    /// <summary>
    /// One input of a setup, as it is edited and sent back to the device: its description (from
    /// the configuration) and its value, read from the input's TValue according to its data type.
    /// </summary>
    public class InputStructureViewModel : ViewModelBase
    {
        private readonly InputStructure _input;
        private float _value1;
        private DateTime _dateValue;
        private uint _enumListValue;
        private ParameterViewModel _selectedParameter;

        public event EventHandler InputChanged;

        public InputStructureViewModel(TInput input)
            : base(GlobalSettings.Instance.SensorsLogger)
        {
            // The wrapper supplies the name, unit, range, precision and data type, while Input
            // keeps the raw TInput.
            _input = new InputStructure(input);
            Input = input;
            DisplayName = _input.Name;
            TValue v = input.inputVal;
            switch (_input.DataType)
            {
                case DataType.SignedInt32:
                    _value1 = v.intVal;
                    break;
                case DataType.SignedInt16:
                    _value1 = v.shortVal;
                    break;
                case DataType.UnSignedInt32:
                    _value1 = v.uintVal;
                    break;
                case DataType.UnSignedInt16:
                // These three types are all read from the 16-bit unsigned field, and a
                // ParameterID's value is the parameter's ID.
                case DataType.Char:
                case DataType.ParameterID:
                    _value1 = v.ushortVal;
                    break;
                case DataType.EnumeratedList:
                    // An enumerated list is kept both as its list value and in Value1.
                    _enumListValue = v.uintVal;
                    _value1 = v.uintVal;
                    break;
                // For example, a uintVal of 86400 gives 2000-01-02 00:00 UTC, which is then
                // converted to local time.
                case DataType.Time:
                    // Device times are seconds since 2000-01-01 UTC.
                    _dateValue = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(v.uintVal).ToLocalTime();
                    break;
                default:
                    _value1 = v.floatVal;
                    break;
            }
        }

        public TInput Input { get; private set; }

        public string Name
        {
            get { return _input.Name; }
        }

        public string Unit
        {
            get { return _input.Unit; }
        }

        public double Min
        {
            get { return _input.Min; }
        }

        public double Max
        {
            get { return _input.Max; }
        }

        public byte Precision
        {
            get { return _input.Precision; }
        }

        public DataType DataType
        {
            get { return _input.DataType; }
            set { _input.DataType = value; }
        }

        public float Value1
        {
            get { return _value1; }
            set
            {
                _value1 = value;
                _selectedParameter = null;
                OnPropertyChanged("Value1");
                OnInputChanged();
            }
        }

        public DateTime DateValue
        {
            get { return _dateValue; }
            set
            {
                _dateValue = value;
                OnPropertyChanged("DateValue");
                OnInputChanged();
            }
        }

        public uint EnumListValue
        {
            get { return _enumListValue; }
            set
            {
                _enumListValue = value;
                OnPropertyChanged("EnumListValue");
                OnInputChanged();
            }
        }

        /// <summary>
        /// For a ParameterID input: the parameter whose ID is the value.
        /// </summary>
        public ParameterViewModel CurrentlySelectedParameter
        {
            get
            {
                // An ID of 0 means no parameter. An ID that is not a valid parameter leaves the
                // cache empty, so it is tried again on the next get.
                if (_selectedParameter == null && DataType == DataType.ParameterID && _value1 > 0)
                {
                    ParameterViewModel p = new ParameterViewModel((ushort)_value1);
                    if (p.IsValidParameter)
                        _selectedParameter = p;
                }
                return _selectedParameter;
            }
            set
            {
                // Null is stored as ID 0. Value1's setter clears the cache and raises
                // InputChanged, so the selection must be cached after it, not before.
                Value1 = value == null ? 0 : value.ID;
                _selectedParameter = value;
                OnPropertyChanged("CurrentlySelectedParameter");
            }
        }

        private void OnInputChanged()
        {
            // The handler is copied first so that a subscriber removed between the check and the
            // call cannot leave it null.
            EventHandler handler = InputChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
