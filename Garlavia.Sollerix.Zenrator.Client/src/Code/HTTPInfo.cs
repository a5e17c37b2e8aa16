namespace Garlavia.Sollerix.Zenrator.Client.Code
{
    public class HTTPInfo
    {
        public HTTPInfo() { }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string ServerPath { get; set; }
        public string ServerAddress { get; set; }
        /// <summary>
        /// Joins with a single slash, so ServerAddress "host" and ServerPath "files" give
        /// "host/files".
        /// </summary>
        public string CompletePath { get { return this.ServerAddress + "/" + this.ServerPath; } }
    }
}
