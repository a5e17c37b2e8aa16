/*
 * Describes a connected instrument: its identity, dates, beep and language settings, its list of
 * components, an optional slave component, and connection and bootloader flags. The derived
 * properties summarise component health. ComponentStatus takes the highest StatusEnum value across
 * Components and Slave, OverallStatus also takes DeviceStatus into account, and AlertCount counts
 * the members whose status is not the value 0.
 */
using System;
using System.Collections.Generic;
using Garlavia.Sollerix.HEPI;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class Device
    {
        public Device()
        {
            this.IsInBootloader = false;
        }

        public int DeviceID { get; set; }
        public string Name { get; set; }
        public List<Component> Components { get; set; }
        public byte FamilyID { get; set; }
        public byte ModelID { get; set; }
        public byte UIRevision { get; set; }
        public string ModelAbbreviation { get; set; }
        public string SerialNumber { get; set; }
        public string Software { get; set; }
        public string Modbus { get; set; }
        public DateTime ManufactureDate { get; set; }
        public DateTime ServiceDate { get; set; }
        public DateTime SondeDate { get; set; }
        public int BrushFrequency { get; set; }
        public DeviceTypeEnum DeviceType { get; set; }
        public bool BeepReadingsStable { get; set; }
        public bool BeepCalibrationComplete { get; set; }
        public bool BeepLogging { get; set; }
        public bool BeepButtonPress { get; set; }
        public bool BeepConnectDisconnect { get; set; }
        public LanguageType Language { get; set; }
        public CommunicationModule USBPort { get; set; }
        public StatusEnum ComponentStatus
        {
            get
            {
                // Statuses are ranked by their numeric StatusEnum value. With no components and no
                // slave, the result is the value 0.
                int maxStatus = 0;
                if (Components != null)
                {
                    foreach (Component comp in Components)
                    {
                        if (((int)comp.Status) > maxStatus)
                            maxStatus = (int)comp.Status;
                    }
                }
                if (Slave != null)
                {
                    if (((int)Slave.Status) > maxStatus)
                        maxStatus = (int)Slave.Status;
                }

                return (StatusEnum)maxStatus;
            }
        }
        public StatusEnum DeviceStatus { get; set; }
        public StatusEnum OverallStatus
        {
            get
            {
                StatusEnum retVal = ComponentStatus;

                // Keeps the larger of the two values, so DeviceStatus can raise the component
                // result but never lower it.
                if ((int)ComponentStatus < (int)DeviceStatus)
                    retVal = this.DeviceStatus;

                return retVal;
            }
        }
        public int AlertCount
        {
            get
            {
                // Any status other than the value 0 counts as an alert, so components with
                // statuses 0, 1 and 2 plus a slave with status 1 give a count of 3.
                int count = 0;
                if (Components != null)
                {
                    foreach (Component comp in Components)
                    {
                        if ((int)comp.Status > 0)
                            count++;
                    }
                }

                if (Slave != null && ((int)Slave.Status) > 0)
                    count++;

                return count;
            }
        }
        public Component Slave { get; set; }
        public bool IsConnected { get; set; }
        public byte ComponentCount
        {
            get
            {
                // A null Components list gives a count of 0.
                if (Components != null)
                    return (byte)Components.Count;
                return 0;
            }
        }
        public bool IsInBootloader { get; set; }
    }
}
