/*
 * Gets a device's configuration by family and model from the global config parser, or a fresh
 * TDevice when settings or parser are unavailable.
 */
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common;
using System.Data.SQLite;
using System.Web;
using System.Windows;
using System.Windows.Resources;

namespace Garlavia.Sollerix.Zenrator.Client.ConfigFile
{
  public class UIDevices
  {
    public static TDevice GetDevice(byte devFam, byte devMod)
    {
      TDevice Dev = new TDevice();

      if (GlobalSettings.Instance != null && GlobalSettings.Instance.ConfigParser != null)
      {
        // The parser fills Dev in place through ref.
        GlobalSettings.Instance.ConfigParser.GetDeviceConfiguration(devFam, devMod, ref Dev);
      }

      return Dev;
    }
  }
}
