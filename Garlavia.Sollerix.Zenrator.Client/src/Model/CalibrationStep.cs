/*
 * Turns a raw TCalibStep into text and input lists. Its description and instruction are looked up
 * by string index through ConfigFile.UIStrings, and each raw input is wrapped in an
 * InputStructure.
 */
using Garlavia.Sollerix.Zenrator.Common;
using System.Collections.Generic;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class CalibrationStep
    {

        #region Constructor

        public CalibrationStep()
        {

        }

        public CalibrationStep(TCalibStep step)
        {
            this.Description = ConfigFile.UIStrings.GetDeviceString(step.descStrIndex);
            this.Instruction = ConfigFile.UIStrings.GetDeviceString(step.instrStrIndex);

            this.Inputs = new List<InputStructure>();
            // Reads only the first noOfInputs entries, so inputDesc.inputs must be at least that
            // long.
            for (int i = 0; i < step.inputDesc.noOfInputs; i++)
            {
                InputStructure input = new InputStructure(step.inputDesc.inputs[i]);
                this.Inputs.Add(input);
            }

        }
        #endregion

        #region Public Properties
        public string Description { get; set; }
        public string Instruction { get; set; }
        public List<InputStructure> Inputs { get; set; }

        /// <summary>
        /// Returns 0 while Inputs is null; the byte cast keeps the count exact only up to 255
        /// inputs.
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

        #endregion
    }
}
