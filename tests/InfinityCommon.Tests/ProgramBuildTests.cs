/*
 * Inspects the built InfinitySeven.exe and its settings plug-in as files, without loading them, by
 * reading their PE metadata and embedded resources. One test checks the plug-in folder, resource
 * names and MEF exports; the other formats the program's texts with marker arguments to check
 * their placeholders. Read returns the resources keyed by manifest name and fills a flat list of
 * export lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Resources;
using Xunit;

namespace InfinityCommon.Tests
{
    /// <summary>
    /// The WPF program does not run here: these read what its build leaves for App.OnStartup and MainWindow to start from.
    /// </summary>
    public class ProgramBuildTests
    {
        /// <summary>
        /// The program's build folder: tests/InfinityCommon.Tests/bin/&lt;configuration&gt;/net10.0/ leads to InfinitySeven/bin/&lt;configuration&gt;/net48.
        /// </summary>
        private static readonly string folder = BuildFolder();

        [Fact]
        public void TheBuildHoldsWhatTheStartNeeds()
        {
            // The PlugIns folder must hold exactly this one file; any other file there fails.
            Assert.Equal(new[] { "SettingsPages.dll" }, Directory.GetFiles(Path.Combine(folder, "PlugIns")).Select(Path.GetFileName));

            var program = Read(Path.Combine(folder, "InfinitySeven.exe"), out var programExports);
            Assert.Contains("mainwindow.baml", program["InfinitySeven.g.resources"]);
            Assert.Contains("JalsanixInfinityStartup_NT", program["InfinitySeven.Properties.Resources.resources"]);
            // Exactly one type may export IStartupScreen, matched on the "type exports contract"
            // line that Read builds.
            Assert.Single(programExports, export => export.EndsWith("exports InfinityPluginInterface.IStartupScreen"));
            Assert.Contains("InfinitySeven.TitleBarButtons Type=ControlButton", programExports);

            var settings = Read(Path.Combine(folder, "PlugIns", "SettingsPages.dll"), out var settingsExports);
            Assert.Contains("SettingsPages.SettingPages Type=Pages", settingsExports);
            Assert.Contains("SettingsPages.SettingPages exports InfinityPluginInterface.IPlugin", settingsExports);
            // Except leaves whichever of the five names the plug-in lacks, so an empty result
            // means all are present.
            Assert.Empty(new[] { "SettingsPageTitle", "SettingsContextHelp1", "SettingsHelpPage1", "LogMaxSizeError", "UnitsMetric" }
                .Except(settings["SettingsPages.Properties.Resources.resources"].Keys));
        }

        [Fact]
        public void TheProgramsTextsShowWhatItsCodePutsInThem()
        {
            var texts = Read(Path.Combine(folder, "InfinitySeven.exe"), out _)["InfinitySeven.Properties.Resources.resources"];
            string Text(string name) => (string)texts[name];

            // Each text that App, MainWindow and PluginHelper format, with the number of arguments they pass.
            var formatted = new Dictionary<string, int>
            {
                [Text("AppLogUnhandledException_NT")] = 3,
                [Text("AppLogInnerException_NT")] = 1,
                [Text("AppLogCriticalError1") + Text("AppLogCriticalErrorLoggingInfo1") + Text("AppLogCriticalError2")] = 2,
                [Text("AppLogCriticalError1") + Text("AppLogCriticalErrorLoggingInfo2") + Text("AppLogCriticalError2")] = 2,
                [Text("AppLoadingPlugin_NT")] = 2,
                [Text("AppLoadedPlugin_NT")] = 2,
                [Text("JalsanixInfinityStartup_NT")] = 1,
                [Text("AppLogSupportLanguage_NT")] = 1,
                [Text("CultureException_NT")] = 2,
                [Text("LogLoadPlugin_NT")] = 1,
                [Text("LogPluginGetObjectsNull_NT")] = 1,
                [Text("LogPluginNoName_NT")] = 1,
                [Text("LogLoadPluginUnexpected_NT")] = 1,
                [Text("LogLoadException_NT")] = 2,
                [Text("LogFirearmMismatch_NT")] = 2,
                [Text("LogLoadFirearmConfigurations_NT")] = 1,
            };
            // Each text gets the markers "<argument 0>", "<argument 1>" and so on, and the result
            // must contain every marker in ascending order. With 2 arguments, a text that omits
            // {1} or uses it before {0} fails, and a {2} makes string.Format throw. The indexer
            // initializer lets two identical texts overwrite each other instead of throwing.
            foreach (var text in formatted)
            {
                var arguments = Enumerable.Range(0, text.Value).Select(index => "<argument " + index + ">").ToArray();
                var result = string.Format(CultureInfo.InvariantCulture, text.Key, arguments);
                var places = arguments.Select(argument => result.IndexOf(argument, StringComparison.Ordinal)).ToList();
                Assert.True(places.All(place => place >= 0) && places.SequenceEqual(places.OrderBy(place => place)), result);
            }

            // MainWindow shows the copyright alone when it is not translated.
            Assert.Equal(Text("Copyrights_NT"), Text("CopyrightsTranslated"));
        }

        private static string BuildFolder()
        {
            var testFolder = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // From bin/<configuration>/net10.0, the five parents are the configuration, bin,
            // InfinityCommon.Tests, tests and the repository root.
            var root = testFolder.Parent.Parent.Parent.Parent.Parent.FullName;
            // Taking the configuration from the test's own path means a Debug test run reads the
            // Debug program build.
            return Path.Combine(root, "InfinitySeven", "bin", testFolder.Parent.Name, "net48");
        }

        /// <summary>
        /// Reads the entries of each embedded resource, and the MEF exports and their metadata, of a built assembly.
        /// </summary>
        private static Dictionary<string, Dictionary<string, object>> Read(string path, out List<string> exports)
        {
            using var pe = new PEReader(File.OpenRead(path));
            var metadata = pe.GetMetadataReader();
            var resources = new Dictionary<string, Dictionary<string, object>>();
            // Manifest resources live in the CLI header's resources directory; each resource's
            // Offset counts from its start.
            var section = pe.GetSectionData(pe.PEHeaders.CorHeader.ResourcesDirectory.RelativeVirtualAddress).GetReader();
            foreach (var handle in metadata.ManifestResources)
            {
                var resource = metadata.GetManifestResource(handle);
                section.Offset = (int)resource.Offset;
                // Per ECMA-335 each resource begins with a four-byte length, followed by that many
                // bytes of .resources data.
                var bytes = section.ReadBytes(section.ReadInt32());
                using var reader = new ResourceReader(new MemoryStream(bytes));
                var entries = new Dictionary<string, object>();
                var entry = reader.GetEnumerator();
                while (entry.MoveNext())
                {
                    entries[(string)entry.Key] = entry.Value;
                }

                resources[metadata.GetString(resource.Name)] = entries;
            }

            exports = new List<string>();
            foreach (var typeHandle in metadata.TypeDefinitions)
            {
                var type = metadata.GetTypeDefinition(typeHandle);
                var typeName = metadata.GetString(type.Namespace) + "." + metadata.GetString(type.Name);
                foreach (var attributeHandle in type.GetCustomAttributes())
                {
                    var attribute = metadata.GetCustomAttribute(attributeHandle);
                    // Attributes whose constructor is defined in the same assembly are skipped;
                    // only those referenced from other assemblies, such as the MEF ones, are read.
                    if (attribute.Constructor.Kind != HandleKind.MemberReference)
                    {
                        continue;
                    }

                    var parent = metadata.GetMemberReference((MemberReferenceHandle)attribute.Constructor).Parent;
                    var attributeName = metadata.GetString(metadata.GetTypeReference((TypeReferenceHandle)parent).Name);
                    var value = metadata.GetBlobReader(attribute.Value);
                    // Skips the two-byte prolog that starts every custom attribute value.
                    value.ReadUInt16();
                    if (attributeName == "ExportAttribute")
                    {
                        // The Type argument is stored as an assembly-qualified name; the text
                        // before the first comma is the type name.
                        exports.Add(typeName + " exports " + value.ReadSerializedString().Split(',')[0]);
                    }
                    else if (attributeName == "ExportMetadataAttribute")
                    {
                        var key = value.ReadSerializedString();
                        // Skips the one-byte type tag in front of the object-typed metadata value,
                        // so the value is read as a string.
                        value.ReadByte();
                        exports.Add(typeName + " " + key + "=" + value.ReadSerializedString());
                    }
                }
            }

            return resources;
        }
    }
}
