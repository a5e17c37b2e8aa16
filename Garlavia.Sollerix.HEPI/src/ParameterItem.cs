namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// One parameter of a system device parameter group: its id and the device and component that
    /// measure it.
    /// </summary>
    public class ParameterItem
    {
        public ParameterItem(ushort paramId, byte devAddress, byte compNum)
        {
            this.ParamID = paramId;
            this.DevAddress = devAddress;
            this.CompNum = compNum;
        }

        public ushort ParamID { get; private set; }
        public byte DevAddress { get; private set; }
        public byte CompNum { get; private set; }
    }
}
