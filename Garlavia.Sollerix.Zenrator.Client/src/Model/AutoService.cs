/*
 * A plain data holder for a named, numbered entry with a category, access level, logging flag, and
 * lists of inputs and results; it has no logic of its own.
 */
using System.Collections.Generic;
using Garlavia.Sollerix.Zenrator.Common;
using System.ComponentModel;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class AutoService
    {
        #region Public Properties
        public string Name { get; set; }
        public string Description { get; set; }
        public ushort Category { get; set; }
        public ushort Number { get; set; }
        public AccessConfiguration AccessLevel { get; set; }
        public bool EnableLogging { get; set; }
        /// <summary>
        /// Inputs and Results start as null, because nothing in this class creates the lists.
        /// </summary>
        public List<InputStructure> Inputs { get; set; }
        public List<OutputStructure> Results { get; set; }
        #endregion

    }
}
