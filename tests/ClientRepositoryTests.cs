using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Xunit;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>The client's repositories on a client database made by the client's own create script.</summary>
    public class ClientRepositoryTests {
        [Fact]
        public void Password_StoredHashedAndValidated() {
            Client.NewDatabase();
            Assert.True(SystemSettingsRepository.ValidatePassword(""));
            SystemSettingsRepository.ChangePassword("s3cret");
            Assert.NotEqual("s3cret", SystemSettingsRepository.GetKeyValue("Password"));
            Assert.Equal(new[] { true, false, false }, new[] { "s3cret", "S3CRET", "" }.Select(SystemSettingsRepository.ValidatePassword));
        }

        [Fact]
        public void Users_AddedAreListedByName() {
            string cnn = Client.NewDatabase();
            var repo = new UserRepository(cnn);
            repo.AddUser(User.CreateUser(0, "Zoe"));
            repo.AddUser(User.CreateUser(0, "adam"));
            Assert.Equal(new[] { "adam", "Zoe" }, new UserRepository(cnn).GetUsers().Select(u => u.UserName));
        }

        [Fact]
        public void LoggingTemplate_WithSecondaryTriggers_ReadBack() {
            string cnn = Client.NewDatabase();
            var triggers = new List<SecondaryTrigger> { SecondaryTrigger.CreateTrigger(0x8011, (long)TriggerTypeEnum.Between, 1.5, 2.5) };
            var template = LogFileTemplate.CreateLogFileTemplate(0, "Hourly", "lake", DateTime.Today, DateTime.Today.AddDays(1), 30, 3600, 600,
                "ann", "HQ", "", "North pier", "", LogStatusEnum.None, triggers);
            new LoggingTemplateRepository(cnn).AddTemplate(template);

            LogFileTemplate read = new LoggingTemplateRepository(cnn).GetTemplates().Single();
            Assert.Equal(new object[] { template.ID, "Hourly", "lake", 30u, 3600u, 600u, "ann", "North pier" },
                new object[] { read.ID, read.TemplateName, read.Name, read.WarmUpTime, read.PrimaryInterval, read.SecondaryInterval, read.Username, read.LocationName });
            SecondaryTrigger trigger = read.SecondaryTriggers.Single();
            Assert.Equal(new object[] { (ushort)0x8011, TriggerTypeEnum.Between, 1.5, 2.5 }, new object[] { trigger.ParamID, trigger.TriggerType, trigger.Val1, trigger.Val2 });

            new LoggingTemplateRepository(cnn).DeleteTemplate(template.ID);
            Assert.Empty(new LoggingTemplateRepository(cnn).GetTemplates());
        }

        [Fact]
        public void DisplayedParameters_TableAndGraphKeptPerView() {
            Client.NewDatabase();
            DisplayedParametersRepository.AddToTable(0x101, false);
            DisplayedParametersRepository.AddToGraph(0x102, true);
            Assert.Equal(new[] { true, false, false, true },
                new[] { DisplayedParametersRepository.ShowOnTable(0x101, false), DisplayedParametersRepository.ShowOnTable(0x101, true),
                        DisplayedParametersRepository.ShowOnGraph(0x101, false), DisplayedParametersRepository.ShowOnGraph(0x102, true) });
            DisplayedParametersRepository.ClearTable(false);
            Assert.False(DisplayedParametersRepository.ShowOnTable(0x101, false));
        }

        [Fact]
        public void ProtectedFeatures_OneRowPerFeature_EditedFlagReadBack() {
            string cnn = Client.NewDatabase();
            var repo = new ProtectedFeaturesRepository(cnn);
            Assert.Equal(Enum.GetValues(typeof(ProtectedFeatureEnum)).Length, repo.PossibleProtectedFeatures.Count);
            Assert.Empty(repo.ProtectedFeatures);
            ProtectedFeature feature = repo.PossibleProtectedFeatures.Single(f => f.ID == ProtectedFeatureEnum.FirmwareUpdate);
            feature.IsProtected = true;
            repo.EditProtectedFeature(feature);
            Assert.Equal(ProtectedFeatureEnum.FirmwareUpdate, new ProtectedFeaturesRepository(cnn).ProtectedFeatures.Single().ID);
        }

        [Fact]
        public void Offices_AddEditDelete() {
            string cnn = Client.NewDatabase();
            var repo = new OfficeRepository(cnn);
            long deleted = -1;
            repo.OfficeDeleted += (s, e) => deleted = e.OfficeID;
            Office office = Office.CreateOffice(0, "HQ", "Floor 2");
            repo.AddOffice(office);
            office.Detail = "Floor 3";
            Assert.True(repo.EditOffice(office));
            Office read = new OfficeRepository(cnn).GetOffices().Single();
            Assert.Equal(new object[] { office.ID, "HQ", "Floor 3" }, new object[] { read.ID, read.OfficeName, read.Detail });
            repo.DeleteOffice(office.ID);
            Assert.Equal(office.ID, deleted);
            Assert.Empty(new OfficeRepository(cnn).GetOffices());
        }

        [Fact]
        public void Locations_WithAndWithoutCoordinates() {
            string cnn = Client.NewDatabase();
            var repo = new LocationRepository(cnn);
            Location added = null;
            repo.LocationAdded += (s, e) => added = e.NewLocation;
            repo.AddLocation(Location.CreateLocation(0, "North pier", "", 47.5, -122.25));
            repo.AddLocation(Location.CreateLocation(0, "Dam", null, null, null));
            Assert.Equal("Dam", added.LocationName);
            Assert.Equal(new object[] { "Dam", null, "North pier", 47.5, -122.25 },
                new LocationRepository(cnn).GetLocations().OrderBy(l => l.LocationName).SelectMany(l => l.Latitude == null ? new object[] { l.LocationName, l.Latitude } : new object[] { l.LocationName, l.Latitude, l.Longitude }));
        }

        [Fact]
        public void DepthProfileTemplates_AddedReadBackAndDeleted() {
            string cnn = Client.NewDatabase();
            var template = DepthProfileTemplate.CreateDepthProfileTemplate(0, "Profile", 0.5f, 10, 5, true, false, true, null, true, (DepthProfileSettingsViewModel.EDepthUnits)1);
            new DepthProfileTemplateRepository(cnn).AddTemplate(template);
            DepthProfileTemplate read = new DepthProfileTemplateRepository(cnn).GetTemplates().Single();
            Assert.Equal(new object[] { template.ID, "Profile", 0.5f, 10, 5, true, false, true, null, true, 1 },
                new object[] { read.ID, read.TemplateName, read.DepthIncrement, read.SurfaceMeasurement, read.BottomMeasurement, read.IsTopToBottom,
                    read.IsAutomatic, read.IsAutoDepth, read.ManualDepth, read.UseStabilityCheck, read.UnitsIndex });
            new DepthProfileTemplateRepository(cnn).DeleteTemplate(template.ID);
            Assert.Empty(new DepthProfileTemplateRepository(cnn).GetTemplates());
        }

        [Fact]
        public void RecentLogFiles_NewestFirst_OnlyExisting_AtMostCount() {
            Client.NewDatabase();
            string[] files = Enumerable.Range(0, 3).Select(i => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".hlf")).ToArray();
            foreach (string f in files) File.WriteAllText(f, "");
            foreach (string f in files) { LogFileRepository.LogOpened(f); System.Threading.Thread.Sleep(2); }
            LogFileRepository.LogOpened(files[0]);
            File.Delete(files[1]);
            Assert.Equal(new[] { files[0], files[2] }, LogFileRepository.GetRecentlyOpenedLogFiles(5).Select(f => f.LogPath));
            Assert.Single(LogFileRepository.GetRecentlyOpenedLogFiles(1));
        }
    }
}
