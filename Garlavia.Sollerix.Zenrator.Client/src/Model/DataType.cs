using System;
namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    /// <summary>
    /// this enumeration defines all the data types based on which one of the ViewModels will be created or reused
    /// </summary>
    public enum DataType : int
    {
        Float,
        SignedInt32,
        UnSignedInt32,
        SignedInt16,
        UnSignedInt16,
        EnumeratedList,
        Time,
        Status,
        Codes,
        ParameterID,
        Char
    }
}
