/*
 * Holds the client-side model of one device component: its identity (address, component number,
 * family and model), firmware version, service and calibration dates, setups and status. The
 * status text is driven by StatusBits and DiagCode. Changing StatusBits clears the cached status
 * and diagnostic text and raises StatusChanged, and the text getters then rebuild that text on
 * demand from UIStrings lookups. StatusTitle joins Name with that text, and StatusImage turns the
 * Status enum into a new image control. Static helpers split a 16-bit device ID into family and
 * model bytes and a version word into major and minor numbers, with the same bit layout the
 * instance firmware properties apply to Version.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using Garlavia.Sollerix.Zenrator.HLFFParser;
using Garlavia.Sollerix.Zenrator.SQLiteLogAppender;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.UserControls;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class Component
    {
        /// <summary>
        /// _statusMessage and _diagMessage act as caches that the StatusBits setter clears, while
        /// _statusTitle is overwritten on every StatusTitle read.
        /// </summary>
        private string _statusTitle = string.Empty;
        private string _statusMessage = string.Empty;
        private string _diagMessage = string.Empty;

        #region Public Events

        /// <summary>
        /// Raised only by the StatusBits setter, and only when the new value differs from the old
        /// one. The event arguments passed are null.
        /// </summary>
        public event EventHandler<EventArgs> StatusChanged;
        #endregion
        #region Public Properties

        public long ID
        {
            get
            {
                // The ID joins the decimal text of DeviceAddress and ComponentNumber, the number
                // written with three digits, so address 12 with component 3 gives 12003 and
                // address 1 with component 23 gives 1023. The value is cached once it is
                // non-zero, so set both fields before the first read; later changes to them are
                // ignored.
                if (_id == 0)
                { _id = Int64.Parse(String.Format("{0}{1:000}", DeviceAddress, ComponentNumber)); }
                return _id;
            }
        }
        public bool IsInBootLoader { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
        public string ModelAbbreviation { get; set; }
        public byte DeviceFamily { get; set; }
        public byte DeviceModel { get; set; }
        public byte ComponentNumber { get; set; }
        public byte DeviceIndex { get; set; }
        public ushort DevParamMinStableTime { get; set; }
        public byte ComponentIndex
        {
            get
            {
                return _ComponentIndex;
            }
            set
            {
                _ComponentIndex = value;
            }
        }
        public DateTime LastServiceDate { get; set; }
        public UInt32 MaintenanceInterval { get; set; }
        public DateTime ManufactureDate { get; set; }
        public string SerialNumber { get; set; }
        public byte DeviceAddress { get; set; }
        public THEPISetupState[] InitialSetupState { get; set; }
        public THEPICalState[] InitialCalStates { get; set; }
        public byte StatusBits
        {
            get
            {
                return _statusBits;
            }
            set
            {
                // Assigning the value the property already holds does nothing, so handlers run and
                // the caches are cleared only on a real change.
                if (_statusBits != value)
                {
                    _statusBits = value;
                    // Emptying both caches makes StatusMessage and DiagMessage build fresh text on
                    // their next read.
                    _statusMessage = string.Empty;
                    _diagMessage = string.Empty;
                    if (StatusChanged != null)
                        StatusChanged(this, null);
                }
            }
        }
        public byte DiagCode { get; set; }
        public string NameAbbreviation { get; set; }
        /// <summary>
        /// Bits 7 to 9 of Version give the major number and bits 0 to 6 the minor one, so Version
        /// 0x0185 gives major 3 and minor 5. The static GetFirmwareMajor and GetFirmwareMinor apply
        /// the same masks to any version word.
        /// </summary>
        public byte FirmwareMajor { get { return (byte)((this.Version & 0x380) >> 7);  } }
        public byte FirmwareMinor { get { return (byte)((this.Version & 0x7F)); } }
        public string StatusTitle
        {
            get
            {
                // The title is rebuilt on every read, so a value assigned through the setter is
                // replaced the next time the property is read.
                _statusTitle = CreateStatusTitle();
                return _statusTitle;
            }
            set
            {
                _statusTitle = value;
            }
        }
        public string StatusMessage
        {
            get
            {
                // Once built, the message is cached and is rebuilt after StatusBits changes.
                if (String.IsNullOrEmpty(_statusMessage))
                {
                    _statusMessage = CreateStatusMessage();
                }
                return _statusMessage;
            }
            set
            {
                _statusMessage = value;
            }
        }
        public string DiagMessage
        {
            get
            {
                // The message is built only while StatusBits is non-zero. It is then cached until
                // StatusBits changes.
                if (StatusBits > 0 && String.IsNullOrEmpty(_diagMessage))
                {
                    _diagMessage = CreateDiagMessage();
                }
                return _diagMessage;
            }
        }
        public StatusEnum Status { get; set; }
        public UserControl StatusImage
        {
            get
            {
                // Each read creates a new control instance. Good, and any value not listed, fall
                // through to the transparent image.
                switch (Status)
                {
                    case StatusEnum.Alarm:
                        return new ErrorImage();
                    case StatusEnum.Warning:
                        return new WarningImage();
                    case StatusEnum.Good:
                    default:
                        return new TransparentImage();
                }

            }
        }
        private byte _statusBits;

        public int Slot { get; set; }
        public ushort Version { get; set; }

        public DateTime CalibrationDate { get; set; }
        public UInt32 CalibrationInterval { get; set; }
        public DateTime CalibrationExpiration { get; set; }
        /// <summary>
        /// How many hours are left until the calibration expires
        /// </summary>
        public double CalibrationHoursToNextCalibration
        {
            get
            {
                // Measured against local time. The result turns negative once the expiration has
                // passed, so an expiration 2 hours ago gives -2.0.
                TimeSpan resultDate = this.CalibrationExpiration.Subtract(DateTime.Now);
                double hours = resultDate.TotalHours;
                return hours;
            }
        }
        public List<Setup> Setups { get; set; }
        /// <summary>
        /// This is the Setup count from our initial getHepiSetupState call.
        /// After we set a setup, our data model in this object becomes out of sync.
        /// e.g. If you are calibrating, after you set your setup your resulting
        /// state is CALIBRATION_IN_PROGRESS and will not match the number of alias 
        /// that were available in this getHepiSetupState.
        /// </summary>
        public byte SetupCount { get { if (Setups != null) return (byte)Setups.Count; return 0; } }

        private long _id;
        private byte _ComponentIndex;
        #endregion
        #region Public Methods

        /// <summary>
        /// The high byte of the device ID is the family and, in GetModel, the low byte is the
        /// model, so 0x0A12 gives family 10 and model 18.
        /// </summary>
        public static byte GetFamily(ushort deviceID)
        {
            return (byte)((deviceID & 0xFF00) >> 8);
        }

        public static byte GetModel(ushort deviceID)
        {
            return (byte)(deviceID & 0x00FF);
        }
        public static byte GetFirmwareMajor(ushort version)
        {
            return (byte)((version & 0x0380) >> 7);
        }
        public static byte GetFirmwareMinor(ushort version)
        {
            return (byte)(version & 0x7F);
        }
        private string CreateStatusTitle()
        {
            string statusTitle = string.Empty;
            
            // Status bits take precedence over the diagnostic code. When both are zero the title
            // is empty.
            if (StatusBits > 0)
            {
                statusTitle = string.Format("{0} - {1}", Name, StatusMessage);
            }
            else if (DiagCode > 0)
            {
                // This calls CreateDiagMessage directly rather than DiagMessage, because
                // DiagMessage builds text only while StatusBits is non-zero, and this branch is
                // reached only when StatusBits is zero.
                statusTitle = string.Format("{0} - {1}", Name, CreateDiagMessage());
            }

            return statusTitle;
        }

        private string CreateDiagMessage()
        {
            string diagMessage = String.Empty;
            if (DiagCode >= 0 &&
                DiagCode <= 255)
            {
                // The diagnostic text is looked up in UIStrings by the raw DiagCode value.
                diagMessage = UIStrings.GetDiagCodeString(DiagCode);
            }
            return diagMessage;
        }

        private string CreateStatusMessage()
        {
            string statusMessage = string.Empty;
            if (StatusBits > 0)
            {
                // StatusBits is first passed through Code.Utility.statusToBitNumber, and that
                // result, not the raw bits, selects the UIStrings entry.
                statusMessage = UIStrings.GetComponentStatusString(Code.Utility.statusToBitNumber(StatusBits));
            }
            return statusMessage;
        }
        #endregion
    }
}
