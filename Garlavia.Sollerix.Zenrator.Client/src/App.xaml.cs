using System.IO;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using Garlavia.Sollerix.Zenrator.ConfigSQLiteParser;
using Garlavia.Sollerix.Zenrator.SQLiteLogAppender;

namespace Garlavia.Sollerix.Zenrator.Client
{
    /// <summary>
    /// The program's start: logging, the shared settings and databases, the dialog service, then
    /// the main window on the start screen.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            log4net.Config.XmlConfigurator.Configure();

            GlobalSettings settings = GlobalSettings.Instance;
            string clientDB = DBLogger.FileNameFromCnnString(settings.DefaultConnectionString);
            bool newDatabase = !File.Exists(clientDB);
            if (newDatabase && !string.IsNullOrEmpty(Path.GetDirectoryName(clientDB)))
                Directory.CreateDirectory(Path.GetDirectoryName(clientDB));
            if (newDatabase)
                DataBaseManagementRepository.CreateProject(clientDB);

            // The configuration strings are read in English until the preferences, which may
            // need them to find the system's language, give the user's language.
            settings.Initialize(Preferences.EnglishLangCol);
            Preferences prefs = new Preferences();
            if (prefs.LanguageCol != Preferences.EnglishLangCol)
                settings.ConfigParser = new Parser(prefs.LanguageCol);

            ServiceLocator.Register<IDialogService>(new DialogService());
            settings.SystemUpdateVM = new SystemUpdateViewModel();

            MainWindow window = new MainWindow();
            settings.MainWindow = window;
            settings.MasterViewModel = new MainWindowViewModel();
            window.DataContext = settings.MasterViewModel;
            ServiceLocator.Resolve<IDialogService>().Register(window);
            window.Show();
            settings.MasterViewModel.ShowStartScreen();
        }
    }
}
