/*
 * Two comparers order parameters by category. ParameterCategoryComparer sorts view models by their
 * Category, with nulls first. TParameterCategoryComparer gets each item's category from its
 * parameterID through Parameter.GetCategory, then orders by parameterID inside a category.
 */
using System.Collections.Generic;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Common;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    public class ParameterCategoryComparer : IComparer<ParameterViewModel>
    {
        #region IComparer<ParameterViewModel> Members

        public int Compare(ParameterViewModel x, ParameterViewModel y)
        {
            if (x == null)
            {
                // A null sorts before any non-null item, and two nulls are equal, so sorting [a,
                // null] gives [null, a].
                return y == null ? 0 : -1;
            }
            return y == null ? 1 : x.Category.CompareTo(y.Category);
        }

        #endregion
    }

    public class TParameterCategoryComparer : IComparer<TParameter>
    {
        #region IComparer<TParameter> Members

        public int Compare(TParameter x, TParameter y)
        {

            // Determine the category to which each Parameter belongs
            ushort xCategory = Parameter.GetCategory(x.parameterID);
            // The category is not a field here; it comes from the ID, so two IDs map to one
            // category value.
            ushort yCategory = Parameter.GetCategory(y.parameterID);
            // Compare the Parameter categories to sort the list by category
            int categoryCompare = xCategory.CompareTo(yCategory);
            // On a category tie, comparing raw IDs orders items inside a category by ascending
            // parameterID.
            if (categoryCompare == 0)
            {
                // Sort the list by Parameter within categories
                return x.parameterID.CompareTo(y.parameterID);
            }
            else
            {
                return categoryCompare;
            }
        }

        #endregion

    }
}
