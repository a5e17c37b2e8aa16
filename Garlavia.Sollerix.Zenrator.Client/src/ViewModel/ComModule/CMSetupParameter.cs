using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.ComModule
{
    /// <summary>
    /// One row of a communication module parameter table. It holds up to three inputs, which map to
    /// the columns Header1 to Header3.
    /// </summary>
    public class CMSetupParameter
    {
        /// <summary>
        /// Constructor method to create a CMSetupParameter. 
        /// Parameter is a basic <see cref="InputStructureViewModel"/>.
        /// This will be used to define a register in a setup for CM.
        /// </summary>
        /// <param name="f1"></param>
        /// <param name="f2"></param>
        /// <param name="f3"></param>
        /// <returns></returns>
        public static CMSetupParameter Create(InputStructureViewModel f1, InputStructureViewModel f2, InputStructureViewModel f3)
        {
            // Any input may be null. InputCount and Field1 to Field3 account for missing inputs.
            CMSetupParameter param = new CMSetupParameter();
            param.Input1 = f1;
            param.Input2 = f2;
            param.Input3 = f3;

            return param;
        }

        /// <summary>
        /// Gets and sets if this parameter is selected or not.
        /// </summary>
        public bool IsSelected
        {
            get; set;
        }

        /// <summary>
        /// Gets the number of inputs defined in this particular parameter
        /// </summary>
        public int InputCount
        {
            get{
                // Counts from the highest filled slot, not the number of filled slots. For
                // example, Input1 and Input3 set with Input2 null gives 3.
                if(Input3!=null)
                    return 3;
                if(Input2!=null)
                    return 2;
                if(Input1!=null)
                    return 1;
                else
                    return 0;
            }
            
        }

        /// <summary>
        /// Gets and sets the first Input in this Parameter.
        /// </summary>
        public InputStructureViewModel Input1
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the second Input in this Parameter.
        /// </summary>
        public InputStructureViewModel Input2
        {
            get;
            set;
        }
                
        /// <summary>
        /// Gets and sets the third Input in this Parameter.
        /// </summary>
        public InputStructureViewModel Input3
        {
            get;
            set;
        }


        /// <summary>
        /// Gets the string equivalent representation of the first input.
        /// </summary>
        public string Field1
        {
            get
            {
                // A missing input gives an empty string rather than null, so string comparisons on
                // the fields work without null checks.
                if (Input1 == null)
                    return string.Empty;
                return GetStringValue(Input1);
            }
        }
        
        /// <summary>
        /// Gets the string equivalent representation of the second input.
        /// </summary>
        public string Field2
        {
            get
            {
                if (Input2 == null)
                    return string.Empty;
                return GetStringValue(Input2);
            }
        }

        /// <summary>
        /// Gets the string equivalent representation of the third input.
        /// </summary>
        public string Field3
        {
            get
            {
                if (Input3 == null)
                    return string.Empty;
                return GetStringValue(Input3);
            }
        }

        /// <summary>
        /// gets the string equivalent representation of the input viewModel passed
        /// ParameterID: returns the currently selected parameter's NameAndUnits
        /// otherwise returns <see cref="InputStructureViewModel.Value1"/> 's toString
        /// </summary>
        /// <param name="inputStructureViewModel">the input to serialize</param>
        /// <returns></returns>
        private string GetStringValue(InputStructureViewModel inputStructureViewModel)
        {
            // A ParameterID input shows the name and units of the chosen parameter, or an empty
            // string if none is chosen. Every other data type shows Value1 as text.
            switch (inputStructureViewModel.DataType)
            {
                case Model.DataType.ParameterID:
                    {
                        if (inputStructureViewModel.CurrentlySelectedParameter != null)
                            return inputStructureViewModel.CurrentlySelectedParameter.NameAndUnits;
                        return string.Empty;
                    }
                default: //real deals.
                    return inputStructureViewModel.Value1.ToString();
            }

           
        }
    }
}
