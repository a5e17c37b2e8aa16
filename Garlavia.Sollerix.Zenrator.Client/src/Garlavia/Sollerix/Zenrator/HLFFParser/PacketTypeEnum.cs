namespace Garlavia.Sollerix.Zenrator.HLFFParser
{
    /// <summary>
    /// Each value tells which kind of log packet a reading came from.
    /// </summary>
    public enum PacketTypeEnum {
        NormalData,   /*!< indicates a DATA packet */
        User,   /*!< indicates a USER packet */
        System  /*!< indicates a SYSTEM packet */
    };
}
