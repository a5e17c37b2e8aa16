/*
 * Holds one firmware entry (ID, name, version and date) for display lists. Whenever IsChecked is
 * assigned, even to its current value, it raises FirmwareCheckedChanged with this entry as sender
 * and null arguments.
 */
using System;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class NewFirmware
    {
        #region Declarations
        private bool _isChecked; 
        #endregion

        #region Constructors
        public NewFirmware()
        {

        }

        public NewFirmware(int id, string name, string version, DateTime date)
        {
            ID = id;
            Name = name;
            Version = version;
            Date = date;       
        }

        /// <summary>
        /// Leaves ID and Date at their defaults, so DateString then formats DateTime.MinValue.
        /// </summary>
        public NewFirmware(string name, string version)
        {
            Name = name;
            Version = version;
        }
        #endregion

        #region Events
        public event EventHandler FirmwareCheckedChanged;
        #endregion

        #region Properties
        public int ID { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// Formatted with the current culture's short date pattern on every read.
        /// </summary>
        public string DateString
        {
            get
            {
                return this.Date.ToShortDateString();
            }
        }       

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                if(FirmwareCheckedChanged != null)
                {
                    FirmwareCheckedChanged(this, null);
                }
            }
        }
        #endregion
    }
}
