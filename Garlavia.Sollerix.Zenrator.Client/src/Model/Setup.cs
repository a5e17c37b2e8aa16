/*
 * Builds a Setup from a TSetup configuration record, resolving its name and description through
 * UIStrings and turning each TInput into an InputStructure in the same order.
 */
using System.Collections.Generic;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    using Garlavia.Sollerix.Zenrator.Common;

    public class Setup
    {
        public Setup(TSetup setup)
        {
            this.Name = UIStrings.GetDeviceString(setup.nameStrIndex);
            this.Description = UIStrings.GetDeviceString(setup.descStrIndex);
            this.AccessLevel = (AccessConfiguration)(setup.accessConfiguration);
            this.RenderType = setup.renderScreenType;
            this.Inputs = new List<InputStructure>();
            // A null inputs array leaves Inputs as an empty list rather than null, so InputCount
            // then reads 0.
            if(setup.inputDesc.inputs != null)
            {
                foreach (TInput tinput in setup.inputDesc.inputs)
                {
                    InputStructure i = new InputStructure(tinput);
                    this.Inputs.Add(i);
                }
            }
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public AccessConfiguration AccessLevel { get; set; }
        public List<InputStructure> Inputs { get; set; }
        public byte RenderType { get; set; }
    
        /// <summary>
        /// The count is cast to byte, which keeps only the low eight bits, so 300 inputs would read
        /// as 44.
        /// </summary>
        public byte InputCount 
        {
            get 
            {
                if (this.Inputs != null)
                    return (byte)this.Inputs.Count;
                else
                    return 0;
            }
        }
    }
}
