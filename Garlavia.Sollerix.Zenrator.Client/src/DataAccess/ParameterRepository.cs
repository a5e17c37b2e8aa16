using System.Collections.Generic;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// The parameters of the configuration database and of the connected device. "Filtered"
    /// lists hold only the parameters that the current access level may see, ordered by category
    /// and then by ID.
    /// </summary>
    public class ParameterRepository
    {
        public List<Parameter> GetFilteredParametersInConfigFile()
        {
            return CreateFilteredParamsInConfigFile();
        }

        /// <summary>
        /// The filtered parameters of the configuration database, one entry per category with its
        /// unit variants.
        /// </summary>
        public List<MergedParameters> GetMergedParametersInConfigFile()
        {
            return MergedParameters.Merge(GetFilteredParametersInConfigFile());
        }

        /// <summary>
        /// The filtered parameters that the connected device reports, or null when no device is
        /// connected or it reports none.
        /// </summary>
        public List<Parameter> GetFilteredParametersOnDevice()
        {
            if (!GlobalSettings.Instance.IsConnectedToDevice || GlobalSettings.Instance.HepiCom == null)
                return null;
            TMFM_PG_ParamIDAvailRpt report = new TMFM_PG_ParamIDAvailRpt();
            if (GlobalSettings.Instance.HepiCom.GetAllParametersOnDevice(ref report) != HEPI_ErrorCodesEnum.HEPI_NO_ERROR || report.SysParamIDAvail == null)
                return null;

            List<TParameter> onDevice = new List<TParameter>();
            for (int i = 0; i < report.NumParams && i < report.SysParamIDAvail.Length; i++)
            {
                TParameter param = new TParameter();
                if (GlobalSettings.Instance.ConfigParser.GetParameter(report.SysParamIDAvail[i].ParamID, ref param))
                    onDevice.Add(param);
            }
            return FilterTParamList(onDevice);
        }

        /// <summary>
        /// The parameters that the current access level may see, ordered by category and ID.
        /// </summary>
        public static List<Parameter> FilterTParamList(List<TParameter> tParams)
        {
            List<TParameter> visible = tParams
                .Where(p => p.accessConfiguration <= (int)GlobalSettings.Instance.AccessLevel)
                .ToList();
            visible.Sort(new TParameterCategoryComparer());
            return visible.Select(p => Parameter.CreateParameter(p)).ToList();
        }

        public static List<Parameter> CreateFilteredParamsInConfigFile()
        {
            return FilterTParamList(GlobalSettings.Instance.ConfigParser.AllParametersInConfigFile);
        }
    }
}
