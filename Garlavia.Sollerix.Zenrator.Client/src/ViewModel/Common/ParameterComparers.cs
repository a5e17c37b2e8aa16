using System;
using System.Collections.Generic;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    /// <summary>
    /// Orders parameters by their column in the table (ColIndex).
    /// </summary>
    public class ParameterViewModelColComparer : IComparer<ParameterViewModel>
    {
        public int Compare(ParameterViewModel x, ParameterViewModel y)
        {
            return x.ColIndex.CompareTo(y.ColIndex);
        }
    }

    /// <summary>
    /// Orders parameters by name.
    /// </summary>
    public class ParameterViewModelNameComparer : IComparer<ParameterViewModel>
    {
        public int Compare(ParameterViewModel x, ParameterViewModel y)
        {
            return String.Compare(x.Name, y.Name, StringComparison.CurrentCulture);
        }
    }

    /// <summary>
    /// Orders parameters the way a data capture stores its columns: by parameter ID.
    /// </summary>
    public class ParameterViewModelCapturedColComparer : IComparer<ParameterViewModel>
    {
        public int Compare(ParameterViewModel x, ParameterViewModel y)
        {
            return x.ID.CompareTo(y.ID);
        }
    }

    /// <summary>
    /// Orders parameters by their position in the export (IndexInExportList).
    /// </summary>
    public class ParameterExportOrderComparer : IComparer<ParameterViewModel>
    {
        public int Compare(ParameterViewModel x, ParameterViewModel y)
        {
            return x.IndexInExportList.CompareTo(y.IndexInExportList);
        }
    }
}
