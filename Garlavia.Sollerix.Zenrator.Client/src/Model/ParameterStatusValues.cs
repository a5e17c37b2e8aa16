using System;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    /// <summary>
    /// Bit flags for parameter status. A status value can combine several of them.
    /// </summary>
    public static class ParameterStatusValues
    {

	/// <summary>
	/// exact match, no bits set
	/// </summary>
	public static int NoIssuesPresent = 0x00;
	/// <summary>
	/// Parameter reading unstable
	/// </summary>
	public static int ParameterReadingUnstable = 0x01;
	/// <summary>
	/// Dependency Default Warning
	/// </summary>
	public static int DependencyDefaultWarning = 0x02;
	/// <summary>
	/// Parameter Default Warning
	/// </summary>
	public static int ParameterDefaultWarning = 0x04;
	/// <summary>
	/// Parameter Warning within 10% of min or max range.
	/// </summary>
	public static int CalibrationWarning = 0x08;
	/// <summary>
	/// Parameter Maintenance Recommended
	/// </summary>
	public static int MaintenanceWarning = 0x10;
	/// <summary>
	/// Range Error
	/// </summary>
	public static int RangeError = 0x20;
	/// <summary>
	/// Dependency Error
	/// </summary>
	public static int DependencyError = 0x40;

	/// <summary>
	/// Compare values, return true if first value matches second value
	/// val1 & val2
	/// </summary>
	public static bool CompareValues( int val1, int val2)
	{
		// Returns true when every bit of val2 is set in val1. For example, 0x28 with 0x20 is true,
		// and 0x28 with 0x30 is false. A val2 of 0 always matches.
		int result = val1 & val2;//Bitwise AND
		if( result == val2)
		{
			return true;
		}
		return false;
	}
    }
}
