using System;
using System.Collections.Generic;
using Garlavia.Sollerix.Zenrator.Client.Model;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// Orders users by UserName, with null users placed before all non-null users.
    /// </summary>
    public class UserComparer : IComparer<User>
    {
        /// <summary>
        /// Compare
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(User x, User y)
        {
            // First User
            if (x == null)
            {
                // ... and second is also null.
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    // ... but second is not null.
                    return -1;
                }
            }
            else
            {
                // ... if y is null, reverse the order.
                if (y == null)
                {
                    return 1;
                }
                else
                {
                    // Upper-casing both names makes the order ignore case, using the current
                    // culture's rules. A null UserName throws here.
                    return x.UserName.ToUpper().CompareTo(y.UserName.ToUpper());
                }
            }
        }
    }
}
