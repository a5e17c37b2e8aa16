/*
 * Builds a view model of a calibration from a TCalib record. It turns string indices into text
 * through ConfigFile.UIStrings, wraps each raw step in a CalibrationStep and each raw result in an
 * OutputStructure, and exposes counts that read as zero while a list is still null. The
 * parameterless constructor leaves every list null for callers that fill the properties
 * themselves.
 */
using Garlavia.Sollerix.Zenrator.Common;
using System;
using System.Collections.Generic;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class Calibration
    {

        #region Constructor

        /// <summary>
        /// Leaves Steps, Results and PreviousInputs null, so StepCount and ResultCount return 0
        /// until they are assigned.
        /// </summary>
        public Calibration()
        {

        }

        /// <summary>
        /// Takes only the first noOfSteps entries of calibSteps and the first noOfResults entries
        /// of resultDesc.results, so each array must hold at least that many items.
        /// </summary>
        public Calibration(TCalib cal)
        {
            this.Name = ConfigFile.UIStrings.GetDeviceString(cal.nameStringIndex);
            this.Description = ConfigFile.UIStrings.GetDeviceString(cal.descStringIndex);

            // We're getting a byte back so convert it to AccessConfiguration before putting it in the model.
            this.AccessLevel = (AccessConfiguration)cal.accessConfiguration;

            this.Steps = new List<CalibrationStep>();
            for (int i = 0; i < cal.noOfSteps; i++)
            {
                // Each CalibrationStep resolves its own description, instruction and inputs from
                // the raw step.
                CalibrationStep step = new CalibrationStep(cal.calibSteps[i]);
                this.Steps.Add(step);
            }

            this.Results = new List<OutputStructure>();
            for (int i = 0; i < cal.resultDesc.noOfResults; i++)
            {
                OutputStructure result = new OutputStructure(cal.resultDesc.results[i]);
                this.Results.Add(result);
            }

            this.PrimaryParameterID = cal.defaultParameterID;
        }

        #endregion

        #region Public Properties
        public string Name { get; set; }
        public string Description { get; set; }
        public AccessConfiguration AccessLevel { get; set; }
        public List<CalibrationStep> Steps { get; set; }
        public UInt16 PrimaryParameterID { get; set; }
        /// <summary>
        /// PreviousInputs is not set by either constructor and stays null until a caller assigns
        /// it.
        /// </summary>
        public List<float> PreviousInputs { get; set; }

        /// <summary>
        /// The count is cast to byte, so it is exact only up to 255 steps; for example, 256 steps
        /// would read as 0.
        /// </summary>
        public byte StepCount
        {
            get
            {
                if (this.Steps != null)
                    return (byte)this.Steps.Count;
                else
                    return 0;
            }
        }
        public List<OutputStructure> Results { get; set; }

        /// <summary>
        /// Uses the same byte cast as StepCount, so the count is exact only up to 255 results.
        /// </summary>
        public byte ResultCount
        {
            get
            {
                if (this.Results != null)
                    return (byte)this.Results.Count;
                else
                    return 0;
            }
        }

        #endregion

    }
}
