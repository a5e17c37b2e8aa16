/*
 * Wraps a TService record from the device configuration for display. The name and description are
 * looked up through UIStrings by their string indexes, and the raw access code is cast to
 * AccessConfiguration. The input and result lists report their sizes as bytes that read 0 when a
 * list is null.
 */
namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    using System;
    using System.Collections.Generic;
    using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
    using Garlavia.Sollerix.Zenrator.Common;

    public class Service
    {
        /// <summary>
        /// Results starts as an empty list but Inputs stays null, so InputCount reads 0 until a
        /// caller assigns it. Category, Number and EnableLogging keep their default values.
        /// </summary>
        public Service(TService serv)
        {
            this.Name = UIStrings.GetDeviceString(serv.nameStrIndex);
            this.Description = UIStrings.GetDeviceString(serv.descStrIndex);
            this.AccessLevel = (AccessConfiguration)(serv.accessConfig);
            this.ServiceID = serv.serviceID;
            this.Results = new List<OutputStructure>();
        }

		#region Properties

        public string Name { get; set; } // AKA Service Type Name
        public ushort ServiceID { get; set; }
        public string Description { get; set; }
        public ushort Category { get; set; }
        public ushort Number { get; set; }
        public AccessConfiguration AccessLevel { get; set; }
        public bool EnableLogging { get; set; }

        public List<InputStructure> Inputs { get; set; }
        public byte InputCount
        {
            get
            {
                if (this.Inputs != null)
                    return (byte)this.Inputs.Count;
                else
                    return 0;
            }
        }
        
        public List<OutputStructure> Results { get; set; }
        public byte ResultCount
        {
            get
            {
                if (this.Results != null)
                    return (byte)this.Results.Count;
                else
                    return 0;
            }
        }

		#endregion
    }
}
