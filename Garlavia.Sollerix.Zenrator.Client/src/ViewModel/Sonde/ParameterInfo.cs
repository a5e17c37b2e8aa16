/*
 * View model pairing a numeric ID with a name, created through CreateParameterInfo since the
 * constructor is protected. It logs through the shared monitoring logger, and both properties stay
 * freely settable after creation.
 */
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;

using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class ParameterInfo : ViewModelBase
    {
        public static ParameterInfo CreateParameterInfo(long id, string name)
        {
            ParameterInfo info = new ParameterInfo();
            info.ID = id;
            info.Name = name;
            return info;
        }

        protected ParameterInfo() : base(GlobalSettings.Instance.MonitoringLogger)
        {

        }
        public long ID { get; set; }

        public string Name { get; set; }
    }
}
