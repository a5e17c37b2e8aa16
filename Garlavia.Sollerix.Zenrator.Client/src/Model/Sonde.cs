/*
 * Converts the predefined setup records from the device configuration into a three-level tree: a
 * PredefinedCompSetup holds one PredefinedSetup per TSetupPredefined, and each of those holds one
 * PredefinedInput per TInputPredefined. Display strings are resolved through UIStrings by index,
 * while the setup and input objects also keep their raw records.
 */
namespace Garlavia.Sollerix.Zenrator.Client.Model
{
	using System.Collections.Generic;
    using Garlavia.Sollerix.Zenrator.Client.Settings;
    using Garlavia.Sollerix.Zenrator.Client.DataAccess;
    using Garlavia.Sollerix.Zenrator.Client.ConfigFile;

	class PredefinedCompSetup
	{
        public PredefinedCompSetup(Garlavia.Sollerix.Zenrator.Common.TComponentSetupPredefined compSetupPredefined)
        {
            this.SetupName          = Garlavia.Sollerix.Zenrator.Client.ConfigFile.UIStrings.GetDeviceString(compSetupPredefined.setupNameStrIndex);
            this.SetupDescription   = Garlavia.Sollerix.Zenrator.Client.ConfigFile.UIStrings.GetDeviceString(compSetupPredefined.setupDescStrIndex);

            this.PredefinedSetups = new List<PredefinedSetup>();
            // A null array leaves PredefinedSetups empty, so PredefinedSetupCount reads 0 and
            // SetupNumber stays 0.
            if (compSetupPredefined.setupPredefines != null)
            {
                foreach (Garlavia.Sollerix.Zenrator.Common.TSetupPredefined setupPredefined in compSetupPredefined.setupPredefines)
                {
                    PredefinedSetup ps = new PredefinedSetup(setupPredefined);
                    // SetupNumber is overwritten on each pass, so it ends as the number of the
                    // last setup in the array; with setups numbered 1, 2 and 3 it ends as 3.
                    this.SetupNumber = ps.SetupNumber;
                    this.PredefinedSetups.Add(ps);
                }
            }
        }

        public string SetupName { get; set; }
        public string SetupDescription { get; set; }
        public List<PredefinedSetup> PredefinedSetups { get; set; }
        public int PredefinedSetupCount
        {
            // Reads the list without a null check; the constructor always creates it.
            get { return this.PredefinedSetups.Count; }
        }
        public int SetupNumber { get; set; }    // 1 based
	}

    class PredefinedInput
    {
        public PredefinedInput(Garlavia.Sollerix.Zenrator.Common.TInputPredefined inputPredefined)
        {
            this.InputNumber = inputPredefined.inputNumber;
            
            this.InputValue = inputPredefined.inputValue;

            // The raw data type code is cast straight to DataType without a range check, so a code
            // with no named member still becomes a DataType value.
            this.InputDataType = (DataType) inputPredefined.inputDataType;

            this.InputPredefined = inputPredefined;
        }

        /// a sonde 1-based index
        public int InputNumber { get; set; }

        public float InputValue { get; set; }

        public DataType InputDataType { get; set; }

        public Garlavia.Sollerix.Zenrator.Common.TInputPredefined InputPredefined { get; set; }
    }


    class PredefinedSetup
    {
        public PredefinedSetup(Garlavia.Sollerix.Zenrator.Common.TSetupPredefined setupPredefined)
        {
            this.Name               = Garlavia.Sollerix.Zenrator.Client.ConfigFile.UIStrings.GetDeviceString(setupPredefined.nameStrIndex);
            this.AccessLevel        = (AccessConfiguration)setupPredefined.accessConfiguration;
            this.ComponentNumber    = setupPredefined.componentNumber;
            this.SetupNumber = setupPredefined.setupNumber;

            // The raw record is stored before its inputs are converted, and a null inputPredefines
            // array leaves PredefinedInputs empty, so PredefinedInputCount reads 0.
            this.PredefinedInputs = new List<PredefinedInput>();
            this.SetupPredefined = setupPredefined;
            if (setupPredefined.inputPredefinedDesc.inputPredefines != null)
            {
                foreach (Garlavia.Sollerix.Zenrator.Common.TInputPredefined inputPredefined in setupPredefined.inputPredefinedDesc.inputPredefines)
                {
                    PredefinedInput pi = new PredefinedInput(inputPredefined);
                    this.PredefinedInputs.Add(pi);
                }
            }
        }

        public string Name { get; set; }
        public AccessConfiguration AccessLevel { get; set; }
        public byte ComponentNumber { get; set; }
        /// <summary>
        /// Kept as the record's byte; PredefinedCompSetup widens it to int when it copies it.
        /// </summary>
        public byte SetupNumber { get; set; }
        public List<PredefinedInput> PredefinedInputs { get; set; }
        public int PredefinedInputCount
        {
            get 
            {
                if (this.PredefinedInputs != null)
                {
                    return this.PredefinedInputs.Count;
                }
                return 0;
            }
        }
        public Garlavia.Sollerix.Zenrator.Common.TSetupPredefined SetupPredefined { get; set; }
    }
}
