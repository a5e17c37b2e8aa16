using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    /// <summary>
    /// One quantity (a HEPI parameter category) merged across its unit variants, with the unit the
    /// user chose. The choice is kept in the setting "Units_&lt;category&gt;" as the parameter ID.
    /// </summary>
    public class MergedParameters
    {
        private readonly List<Parameter> _allUnits;
        private Parameter _currentParameter;
        private Parameter _beforeEdit;
        private bool _editing;

        /// <summary>
        /// The parameters of one category, one per unit.
        /// </summary>
        public MergedParameters(List<Parameter> unitsOfOneCategory)
        {
            _allUnits = unitsOfOneCategory;
            _currentParameter = _allUnits.FirstOrDefault();
            string key = SettingKey;
            ushort savedID;
            if (SystemSettingsRepository.DoesKeyExist(key) && ushort.TryParse(SystemSettingsRepository.GetKeyValue(key), out savedID))
            {
                Parameter saved = _allUnits.FirstOrDefault(p => p.ID == savedID);
                if (saved != null)
                    _currentParameter = saved;
            }
        }

        /// <summary>
        /// Groups parameters by category, in the order the categories first appear.
        /// </summary>
        public static List<MergedParameters> Merge(IEnumerable<Parameter> parameters)
        {
            return parameters.GroupBy(p => p.Category).Select(g => new MergedParameters(g.ToList())).ToList();
        }

        private string SettingKey
        {
            get { return string.Format("{0}_{1}", "Units", HepiCategory); }
        }

        public string Name
        {
            get { return _allUnits.Count > 0 ? _allUnits[0].Name : string.Empty; }
        }

        public ushort HepiCategory
        {
            get { return _allUnits.Count > 0 ? _allUnits[0].Category : (ushort)0; }
        }

        public IList AllUnits
        {
            get { return _allUnits; }
        }

        /// <summary>
        /// The chosen unit; while an edit is open, choosing another one marks it dirty.
        /// </summary>
        public Parameter CurrentParameter
        {
            get { return _currentParameter; }
            set
            {
                if (_editing && !Equals(_currentParameter, value))
                    IsDirty = true;
                _currentParameter = value;
            }
        }

        public bool IsOnDevice { get; set; }

        public bool IsDirty { get; set; }

        public void InitParameterEdit()
        {
            _beforeEdit = _currentParameter;
            _editing = true;
        }

        public void SaveParameterEdit()
        {
            _editing = false;
            if (_currentParameter != null)
                SystemSettingsRepository.SaveKeyValPair(SettingKey, _currentParameter.ID.ToString());
        }

        public void ClearParameterEdit()
        {
            if (_editing)
                _currentParameter = _beforeEdit;
            _editing = false;
        }
    }
}
