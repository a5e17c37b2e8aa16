using System;

namespace Garlavia.Sollerix.Zenrator.HLFFParser
{
    /**
     * A structure that holds a single parameter reading parsed in from the
     * binary log file.  Used as an element in the plotting queue.
     * +TimeStamp - the time and date that the reading was taken.
     * +CompInfo - the information about which type of reading is being
     * represented by this element.  Contains the internal variable and
     * component information.  Units are also handled by this pointer.
     * +PacketType - stores the packet type to determine if the reading is a
     * USER or DATA point.
     * +Value - stores the engineering value to display to the user.
     * +Stable - stores the stability flag for a stable reading.  This is
     * useful for calibrations and rounds.
     * +Status - current measurement status.
     * Determines good or bad readings displayed in graphs.
     */
    public struct TDataPoint
    {
        /// <summary>
        /// Meaning of each byte value of Status is decided by the code that reads it.
        /// </summary>
        public DateTime TimeStamp;
        public ComponentInfo CompInfo;
        public PacketTypeEnum PacketType;
        public float Value;
        /// <summary>
        /// Text shown in place of Value, used when the raw number is not what should be displayed.
        /// </summary>
        public string DisplayValue;
        public bool Stable;
        public byte Status;
        /// <summary>
        /// IsNote and IsTimeStamp mark entries that carry a note or a timestamp rather than a
        /// measured reading.
        /// </summary>
        public bool IsNote;
        public bool IsTimeStamp;
    }
}
