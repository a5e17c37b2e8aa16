/*
 * Keeps separate FTP and HTTP address lists and picks, for either list, the address with the
 * lowest ping time, pinging each address twice and keeping the better result.
 */
using System.Collections.Generic;

namespace Garlavia.Sollerix.Zenrator.Client.Code
{
    internal class TransferProtocolComparer
    {
        private List<string> _FTPAddresses = new List<string>();
        private List<string> _HTTPAddresses = new List<string>();

        /// <summary>
        /// Stores the given lists themselves, so the Add methods also add to the caller's lists.
        /// </summary>
        public TransferProtocolComparer(List<string> ftpAddresses, List<string> httpAddresses)
        {
            _FTPAddresses = ftpAddresses;
            _HTTPAddresses = httpAddresses;
        }

        /// <summary>
        /// Starts with empty lists.
        /// </summary>
        public TransferProtocolComparer() { }

        /// <summary>
        /// Empty strings are ignored.
        /// </summary>
        public void AddFTPAddress(string ftpAddress)
        {
            if (ftpAddress != "") { _FTPAddresses.Add(ftpAddress); }
        }

        public void AddHTTPAddress(string httpAddress)
        {
            if (httpAddress != "") { _HTTPAddresses.Add(httpAddress); }
        }

        public string FindShortestPingTimeServerHttp()
        {
            return FindShortestPingTimeServer(_HTTPAddresses);
        }

        public string FindShortestPingTimeServerFTP()
        {
            return FindShortestPingTimeServer(_FTPAddresses);
        }

        /// <summary>
        /// Returns "" when the list is empty or every ping returns -1, which is the failure value
        /// skipped here. Only a strictly lower time replaces the leader, so ties keep the earlier
        /// address. For example, if A pings 40 and 35 and B pings -1 and 30, A leads at 35 and then
        /// B wins at 30.
        /// </summary>
        private string FindShortestPingTimeServer(List<string> addresses)
        {
            if (addresses.Count == 0) { return ""; }

            long FastestSoFar = -1;
            string FastestAddress = "";
            foreach (string address in addresses)
            {
                bool newFastest = false;
                long tryOnePing = Utility.PingHost(address);
                long tryTwoPing = Utility.PingHost(address);

                if ((tryOnePing < FastestSoFar) || (FastestSoFar == -1))
                {
                    if (tryOnePing != -1)
                    {
                        FastestSoFar = tryOnePing;
                        newFastest = true;
                    }
                }

                if ((tryTwoPing < FastestSoFar) || (FastestSoFar == -1))
                {
                    if (tryTwoPing != -1)
                    {
                        FastestSoFar = tryTwoPing;
                        newFastest = true;
                    }
                }

                if (newFastest == true) { FastestAddress = address; }
            }

            return FastestAddress;
        }
    }
}
