namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// A check of a log's secondary interval: the parameter, the comparison and its one or two values.
    /// </summary>
    public class SecondaryTrigger
    {
        public ushort ParamID { get; set; }
        public TriggerTypeEnum TriggerType { get; set; }
        public double Val1 { get; set; }
        public double Val2 { get; set; }

        public static SecondaryTrigger CreateTrigger(long paramId, long triggerType, double val1, double val2)
        {
            return new SecondaryTrigger
            {
                ParamID = (ushort)paramId,
                TriggerType = (TriggerTypeEnum)triggerType,
                Val1 = val1,
                Val2 = val2
            };
        }
    }

    /// <summary>The comparison of a secondary trigger, sent as its 16-bit check code.</summary>
    public enum TriggerTypeEnum
    {
        GreaterThan = 0,
        LessThan = 1,
        GreaterThanOrEqualTo = 2,
        LessThanOrEqualTo = 3,
        Between = 4,
        Outside = 5
    }
}
