/*
 * Checks the shared AppData instance against its settings file: values survive Save and Reload, a
 * damaged current file falls back to the file saved before it, a file re-encoded as UTF-8 still
 * loads, and setting an unchanged value raises nothing. Every fact works on AppData.Instance, so
 * each one uses its own section name to keep its values apart. Most follow one order: set, Save,
 * change in memory, Reload, then assert that the saved value came back.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using Xunit;

namespace InfinityCommon.Tests
{
    public class AppDataTests
    {
        private readonly AppData data = AppData.Instance;

        [Fact]
        public void SettingsAreKeptAcrossSaveAndReload()
        {
            // The removed key must not reach the file: after Reload only Firearm00000000 is
            // listed.
            data.SetSetting("FirearmData", "Firearm00000000", "Rifle");
            data.SetSetting("FirearmData", "Firearm00000001", "Pistol");
            data.RemoveSetting("FirearmData", "Firearm00000001");
            Assert.True(data.SettingsDirty);

            // Save clears the dirty flag, and the later change to Changed exists only in memory,
            // so a Reload that reads the file brings back Rifle.
            data.Save();
            Assert.False(data.SettingsDirty);
            data.SetSetting("FirearmData", "Firearm00000000", "Changed");
            data.Reload();

            Assert.Equal("Rifle", data.GetSetting("FirearmData", "Firearm00000000"));
            Assert.Equal(new[] { "Firearm00000000" }, data.GetSettingKeys("FirearmData"));
            Assert.Null(data.GetSetting("FirearmData", "Firearm00000001"));
        }

        [Fact]
        public void ReloadRecoversThePreviousFileWhenTheCurrentOneIsDamaged()
        {
            // Two saves in a row leave value 1 in the earlier file and value 2 in the current one;
            // the expected 1 below shows that Reload fell back to the earlier file.
            data.SetSetting("Recovery", "Value", 1);
            data.Save();
            data.SetSetting("Recovery", "Value", 2);
            data.Save();
            // AppData keeps its file in the assembly's store: .NET Framework has an application store only under ClickOnce.
            using (var store = IsolatedStorageFile.GetUserStoreForAssembly())
            using (var stream = store.OpenFile("AppData.xml", FileMode.Create))
            {
                // This writes an unclosed element, so the current file cannot be read as XML.
                var damaged = Encoding.Unicode.GetBytes("<AppData><PageSettings>");
                stream.Write(damaged, 0, damaged.Length);
            }

            data.SetSetting("Recovery", "Value", 3);
            data.Reload();

            Assert.Equal(1, data.GetSetting("Recovery", "Value"));
        }

        [Fact]
        public void ReloadReadsASettingsFileThatAnEditorSavedAsUtf8()
        {
            // Saving twice again leaves a fallback holding 1, so the expected 2 proves that Reload
            // read the rewritten current file and did not recover the earlier one.
            data.SetSetting("Edited", "Value", 1);
            data.Save();
            data.SetSetting("Edited", "Value", 2);
            data.Save();
            // As Notepad saves it: UTF-8 without a byte order mark, the declaration still naming utf-16.
            using (var store = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                string text;
                using (var reader = new StreamReader(store.OpenFile("AppData.xml", FileMode.Open)))
                {
                    text = reader.ReadToEnd();
                }

                using (var writer = new StreamWriter(store.OpenFile("AppData.xml", FileMode.Create), new UTF8Encoding(false)))
                {
                    writer.Write(text);
                }
            }

            data.SetSetting("Edited", "Value", 3);
            data.Reload();

            Assert.Equal(2, data.GetSetting("Edited", "Value"));
        }

        [Fact]
        public void SettingASettingToTheValueItHoldsChangesNothing()
        {
            // The handler is attached only after the first set and Save, so only the two later
            // calls can count. Setting Metric again must neither raise the event nor mark the data
            // dirty, and switching to English must do both, once.
            var changes = 0;
            EventHandler<SettingsEventArgs> count = (sender, e) => changes++;
            data.SetSetting("SameValue", "Units", UnitType.Metric);
            data.Save();
            data.SettingsChanged += count;

            data.SetSetting("SameValue", "Units", UnitType.Metric);
            Assert.False(data.SettingsDirty);
            data.SetSetting("SameValue", "Units", UnitType.English);
            data.SettingsChanged -= count;

            Assert.Equal(1, changes);
            Assert.True(data.SettingsDirty);
        }

        [Fact]
        public void AnotherInstanceIsInitializedWithoutTouchingTheSharedOne()
        {
            // Initialize takes its values from the AppData passed in, while the shared instance
            // must keep English units.
            var copy = new AppData();
            copy.Initialize(new AppData { Units = UnitType.Metric });

            Assert.Equal(UnitType.Metric, copy.Units);
            Assert.Equal(UnitType.English, data.Units);
        }

        [Fact]
        public void ApplicationSettingsStoredByTheSettingsPageAreReadBack()
        {
            // As SettingsPage.AcceptChangeClick stores them and InitializeControlData reads them.
            data.SetSetting("SierraAppSettings", "LogLevel", LogLevel.Information);
            // GetAppSetting and GetAppSettingKeys take no section name, yet they read the values
            // stored under SierraAppSettings.
            data.SetSetting("SierraAppSettings", "MaximumLogSize", 81920);
            data.SetSetting("SierraAppSettings", "Units", UnitType.Metric);
            data.Save();
            data.SetSetting("SierraAppSettings", "LogLevel", LogLevel.None);
            data.Reload();

            // GetAppSetting returns an object, and the nullable casts unbox it, so a missing key
            // would give null and not throw. LogLevel is Information again because Reload
            // discarded the unsaved None.
            Assert.Equal(LogLevel.Information, (LogLevel?)data.GetAppSetting("LogLevel"));
            Assert.Equal(81920, (int?)data.GetAppSetting("MaximumLogSize"));
            Assert.Equal(UnitType.Metric, (UnitType?)data.GetAppSetting("Units"));
            Assert.Contains("Units", data.GetAppSettingKeys());
        }
    }
}
