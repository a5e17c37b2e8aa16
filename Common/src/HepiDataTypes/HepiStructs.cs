using System;

namespace Garlavia.Sollerix.Zenrator.Common.HepiDataTypes
{
    // The HEPI protocol's records as the command classes decode or send them and the client reads them.
    // C-style structs with public fields: the decoders fill array elements in place.

    /// <summary>Description part of a device report.</summary>
    public struct THEPIDevDescription
    {
        public byte DevFamily;
        public byte DevModel;
        public ushort DevCodUIRev;
        public string DevSerialNum;
        public DateTime DevDateOfBirth;
        public DateTime DevDateOfMaintenance;
        public uint DevMaintenanceInterval;
        public ushort DevParamMinStableTime;
        public byte NumComponents;
        public byte CompMask;
    }

    public struct THEPISetupState
    {
        public ushort NumInputs;
        public TValue[] Inputs;
    }

    public struct THEPICalState
    {
        public ushort NumCals;
        public TValue[] CalInput;
    }

    public struct THEPICompState
    {
        public DateTime TimeStamp;
        public uint TimeInterval;
        public ushort NummberOfSetups;
        public THEPISetupState[] SetupStates;
        public byte NumberOfCalibrations;
        public byte LastCalibrationIndex;
        public THEPICalState[] NumberOfCalibrationStates;
    }

    public struct THEPIDeviceReport
    {
        public THEPIDevDescription Description;
        public THEPICompState[] ComponentState;
    }

    public struct THEPISysParamIDAvail
    {
        public byte ParamAccess;
        public byte Status;
        public ushort ParamID;
    }

    public struct TMFM_PG_ParamIDAvailRpt
    {
        public ushort NumParams;
        public THEPISysParamIDAvail[] SysParamIDAvail;
    }

    public struct THEPISysParamValRep
    {
        public byte ParamAccess;
        public byte ParamStatus;
        public float ParamVal;
    }

    /// <summary>One secondary-interval check of a log setup.</summary>
    public struct THEPILogType2
    {
        public ushort ParamID;
        public ushort Check;
        public float Value1;
        public float Value2;
    }

    public struct THEPISysLogSetup
    {
        public HEPI_LogTypeEnum LogType;
        public byte TimeZoneID;
        public ushort OfficeID;
        public ushort LocationID;
        public uint Warmup;
        public string UserID;
        public string OfficeName;
        public string OfficeDetail;
        public string LocationName;
        public string LocationDetail;
        public string LogName;
        public ushort NumDiscreteLogEvents;
        public uint StartTime;
        public uint StopTime;
        public uint PrimaryInterval;
        public uint SecondaryInterval;
        public byte CheckConfig;
        public byte NumChecks;
    }

    /// <summary>Address, family and model of one device of the system.</summary>
    public struct THEPIDevInfoSys
    {
        public byte DevAddress;
        public byte DevFamily;
        public byte DevModel;
    }

    public struct TSMComponent
    {
        public byte ComponentNumInDevice;
        public byte CompStatus;
        public byte DiagCode;
    }

    public struct TSMDevice
    {
        public THEPIDevInfoSys DevInfoSys;
        public THEPIDevDescription DevInfoDev;
        public TSMComponent[] SMComponent;
    }

    public struct TSMDevices
    {
        public byte NumOfDevices;
        public TSMDevice[] SMDevice;
    }

    /// <summary>The devices of one attached system (system device report).</summary>
    public struct TSMSystem
    {
        public TSMDevices Devices;
    }

    public struct TMFM_DIAG_DevCompStatDiag
    {
        public TSMDevice Device;
        public TSMComponent Component;
    }

    public struct TSMSetup
    {
        public byte SetupNum;
        public TValue[] Inputs;
    }

    /// <summary>What a device setup command sends: device address, component number, setup number and inputs.</summary>
    public struct TMFM_DS_DevSetup
    {
        public TSMDevice Device;
        public TSMComponent Component;
        public TSMSetup Setup;
    }

    public struct THEPIDevCalLogReportResponse
    {
        public byte CompNum;
        public byte CalNum;
        public byte CalLogNum;
        public byte DiagCode;
        public ushort ParamID;
        public uint TimeInterval;
        public DateTime TimeStamp;
        public string UserID;
        public string UserComment;
        public TValue[] Inputs;
        public float[] CalResults;
        public bool IsCalibrationCheck;
        public bool CalibrationFailure;
    }

    public struct THEPIDevCalCheckResponse
    {
        public byte CalProgress;
        public byte DiagCode;
        public float ParamValue;
    }

    public struct TMFM_DED_EachParameter
    {
        public ushort DependentParameterID;
    }

    public struct TMFM_DED_ExtDependency
    {
        public ushort NumExtDep;
        public TMFM_DED_EachParameter[] ExtParam;
    }

    /// <summary>What the system feature command (0x01) reports.</summary>
    public struct THEPISystemFeatures
    {
        public bool Parameters;
        public bool Logging;
    }

    /// <summary>One entry of a device dependency report: a parameter and the component that supplies it (255 = from outside).</summary>
    public struct THEPIDependencyReport
    {
        public ushort ParamID;
        public byte CompNum;
    }
}
