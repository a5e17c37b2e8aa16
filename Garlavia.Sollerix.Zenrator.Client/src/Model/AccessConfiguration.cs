namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    /// <summary>
    /// Define an enumeration of the 4 types of Access that will be supported:
    /// User, Production, Support, and Engineering
    /// </summary>
    public enum AccessConfiguration
    {
        UserAccess,         //!< User Access Type is defined by enumeration user value 0 
        ProductionAccess,   //!< Production Access Type is defined by enumeration user value 1
        SupportAccess,      //!< Support Access Type is defined by enumeration user value 2
        EngineeringAccess   //!< Engineering Access Type is defined by enumeration user value 3 
    }
}
