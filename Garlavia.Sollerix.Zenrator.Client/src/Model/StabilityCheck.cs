/*
 * Describes a stability check on one parameter and builds it through two factory methods that
 * differ in which values they fill.
 */
namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class StabilityCheck
    {
        /// <summary>
        /// Sets every value except ParameterName, which stays null.
        /// </summary>
        public static StabilityCheck CreateStabilityCheck(ushort paramID, double maxDelta, int samples, string units, bool enabled, bool usePercent)
        {
            StabilityCheck s = new StabilityCheck
            {
                ParameterID = paramID,
                MaxDelta = maxDelta,
                Samples = samples,
                Units = units, 
                Enabled = enabled, 
                UsePercent = usePercent,
            };

            return s;
        }

        /// <summary>
        /// Fills the parameter's identity and units, with Samples fixed at 5 and UsePercent false,
        /// and leaves MaxDelta at 0 and Enabled false.
        /// </summary>
        public static StabilityCheck CreateStabilityCheck(ushort paramID, string paramName, string units)
        {
            StabilityCheck s = new StabilityCheck
            {
                ParameterID = paramID,
                ParameterName = paramName,
                Units = units,
                Samples = 5,
                UsePercent = false,
            };

            return s;
        }

        public ushort   ParameterID     { get; set; }
        public string   ParameterName   { get; set; }
        public double   MaxDelta        { get; set; }
        public int      Samples         { get; set; }
        public string   Units           { get; set; }
        public bool     Enabled         { get; set; }
        public bool     UsePercent      { get; set; }
    }
}
