namespace Garlavia.Sollerix.Zenrator.Client.Model {
    /// <summary>
    /// A Viewmodel for some object
    /// </summary>
    public class Range {
        /// <summary>
        /// Nothing enforces Min &lt;= Max.
        /// </summary>
        public double Min { get; set; }
        public double Max { get; set; }
        public byte Precision { get; set; }
    }
}
