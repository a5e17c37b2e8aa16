using System.Runtime.InteropServices;

namespace Garlavia.Sollerix.Zenrator.Common
{
    // The device configuration as read from HCFF.db by ConfigSQLiteParser and used by the client.
    // C-style structs with public fields: callers fill array elements in place and rely on copy semantics.

    /// <summary>One 4-byte value, written through one view and read through another.</summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct TValue
    {
        [FieldOffset(0)] public float floatVal;
        [FieldOffset(0)] public int intVal;
        [FieldOffset(0)] public uint uintVal;
        [FieldOffset(0)] public short shortVal;
        [FieldOffset(0)] public ushort ushortVal;
    }

    public struct TRange
    {
        public float minVal;
        public float maxVal;
        public byte precision;
    }

    public struct TParameter
    {
        public ushort parameterID;
        public ushort nameStringIndex;
        public ushort abbreviationStringIndex;
        public ushort unitStringIndex;
        public byte accessConfiguration;
        public byte renderScreenType;
        public byte noOfRanges;
        public TRange[] ranges;
    }

    public struct TInput
    {
        public ushort inputDescStrIndex;
        public ushort inputUnitStrIndex;
        /// <summary>For an enum input (dataType 5) the string id of the enum's name.</summary>
        public double minVal;
        public double maxVal;
        public byte dataType;
        public byte precision;
        public TValue inputVal;
    }

    public struct TInputDesc
    {
        public ushort noOfInputs;
        public TInput[] inputs;
    }

    public struct TResult
    {
        public ushort descStrIndex;
        public ushort unitStrIndex;
        public byte precision;
        public byte dataType;
        public TValue resultVal;
    }

    public struct TResultDesc
    {
        public ushort noOfResults;
        public TResult[] results;
    }

    public struct TCalibStep
    {
        public ushort descStrIndex;
        public ushort instrStrIndex;
        public TInputDesc inputDesc;
    }

    public struct TCalib
    {
        public byte accessConfiguration;
        public byte renderScreenType;
        public ushort descStringIndex;
        public ushort nameStringIndex;
        public ushort defaultParameterID;
        public TResultDesc resultDesc;
        public byte noOfSteps;
        public TCalibStep[] calibSteps;
    }

    public struct TService
    {
        /// <summary>Bit 15 corrupts readings, bit 14 scheduling, bit 13 logging, bits 5-12 category, low bits number.</summary>
        public ushort serviceID;
        public ushort descStrIndex;
        public ushort nameStrIndex;
        public byte accessConfig;
        public byte renderScreenType;
    }

    public struct TSetup
    {
        public ushort descStrIndex;
        public ushort nameStrIndex;
        public byte accessConfiguration;
        public byte renderScreenType;
        public TInputDesc inputDesc;
    }

    public struct TInputPredefined
    {
        public ushort inputNumber;
        public float inputValue;
        public byte inputDataType;
    }

    public struct TInputPredefinedDesc
    {
        public ushort noOfInputPredefines;
        public TInputPredefined[] inputPredefines;
    }

    public struct TSetupPredefined
    {
        public ushort nameStrIndex;
        public byte accessConfiguration;
        public byte componentNumber;
        public byte setupNumber;
        public TInputPredefinedDesc inputPredefinedDesc;
    }

    public struct TComponentSetupPredefined
    {
        public ushort setupNameStrIndex;
        public ushort setupDescStrIndex;
        public ushort setupNumber;
        public TSetupPredefined[] setupPredefines;
    }

    public struct TComponent
    {
        public ushort nameStringIndex;
        public ushort abbreviationStringIndex;
        public ushort noOfParams;
        public TParameter[] parameters;
        public ushort noOfSetups;
        public TSetup[] setups;
        public ushort noOfSetupPredefines;
        public TComponentSetupPredefined[] compSetupPredfines;
        public ushort noOfCalibrations;
        public TCalib[] calibrations;
        public ushort noOfServices;
        public TService[] services;
        public ushort noOfAutoServices;
    }

    public struct TDevice
    {
        public ushort nameStringIndex;
        public ushort abbreviationStringIndex;
        public byte UIRevision;
        public byte noOfComponents;
        public TComponent[] components;
    }

    /// <summary>The items of one enum, sorted by value; strings and values are index-aligned.</summary>
    public struct TEnumeration
    {
        public ushort noOfItems;
        public string[] strings;
        public int[] values;
    }

    /// <summary>The [enum].id of the access and render rows in HCFF.db (accessConfig_enum_id, renderType_enum_id).</summary>
    public enum eConfigValues : long
    {
        eConfigAccessNone = 12,
        eConfigAccessPrimary = 13,
        eConfigAccessSecondary = 14,
        eConfigAccessPrimaryAndSecondary = 15,
        eConfigRenderTypeBasic = 16,
        eConfigRenderTypeAdvanced = 17
    }

    /// <summary>Access level of a parameter, setup, calibration or service (the client's AccessConfiguration).</summary>
    public enum eCalibAccessType : byte
    {
        eAccessNone = 0,
        eAccessPrimary = 1,
        eAccessSecondary = 2,
        eAccessPrimaryAndSecondary = 3
    }

    public enum eRenderScreenType : byte
    {
        eRenderBasic = 0,
        eRenderAdvanced = 1
    }

    /// <summary>Input data types (the client's DataType).</summary>
    public enum eConfigTypes : byte
    {
        eInputEnum = 5
    }
}
