/*
 * View model for an about dialog. It hands the global client logger to the dialog base, sets a
 * localized title, and exposes a fixed 400 by 180 window size. It also provides a version label
 * made from a localized prefix and Utility.getVersion.
 */
using System;

using System.Reflection;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public class AboutBoxViewModel : DialogViewModelBase
    {
        public AboutBoxViewModel() : base(Client.Settings.GlobalSettings.Instance.ClientLogger)
        {
            DisplayName = UIStrings.AboutBox_AboutSelvenor;
        }

        #region Properties

        public int WindowWidth
        {
            get 
            {
                return 400;
            }
        }
        public int WindowHeight
        {
            get
            {
                return 180;
            }
        }
        public String AssemblyVersion
        {
            get 
            {
                // Recomputed on every read, with the prefix and the version joined by a single
                // space.
                string version = Utility.getVersion();
                return UIStrings.Settings_Version + " " + version;
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// There is nothing to release, so disposal does nothing here.
        /// </summary>
        protected override void OnDispose()
        {
        }

        #endregion
    }
}
