/*
 * Describes a communication module by model, serial number, manufacture date, address, delay and
 * firmware version. The static factory sets these fields in one call.
 */
using System;
using System.Collections.Generic;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class CommModule
    {

        #region Public Static Factory Methods

        /// <summary>Create a CommModule</summary>
        public static CommModule CreateCommModule(string model, string serialNumber, DateTime manufactureDate, int address, int delay, string firmwareVersion)
        {
            // The class declares no constructor, so the default public one is used here and
            // callers can also create instances directly.
            CommModule commModule = new CommModule();
            commModule.Model = model;
            commModule.SerialNumber = serialNumber;
            commModule.ManufactureDate = manufactureDate;
            commModule.Address = address;
            commModule.Delay = delay;
            commModule.FirmwareVersion = firmwareVersion;

            return commModule;
        }

        #endregion

        #region Public Properties

        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public DateTime ManufactureDate { get; set; }
        public int Address { get; set; }
        public int Delay { get; set; }
        /// <summary>
        /// Parameters is not set by the factory and stays null until a caller assigns a list.
        /// </summary>
        public List<Parameter> Parameters { get; set; }
        public string FirmwareVersion { get; set; }

        #endregion
    }

}
