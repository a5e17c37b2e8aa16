/*
 * Two plain value-type records: a four-part version number, and the port, IP, credentials and
 * timeout for a TFTP connection.
 */
using System;

namespace Garlavia.Sollerix.Zenrator.Client.Code
{
    public struct VersionInfo
    {
        public int major;
        public int minor;
        public int bugfix;
        public int point;
    }

    public struct TFTPElement
    {
        public int Port;
        public String IP;
        public String Username;
        public String Password;
        public int Timeout;

    }
}
