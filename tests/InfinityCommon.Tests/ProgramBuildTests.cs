using System;
using System.Collections.Generic;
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
        [Fact]
        public void TheBuildHoldsWhatTheStartNeeds()
        {
            // tests/InfinityCommon.Tests/bin/<configuration>/net10.0/
            var testFolder = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var root = testFolder.Parent.Parent.Parent.Parent.Parent.FullName;
            var folder = Path.Combine(root, "002_InfinityMain", "bin", testFolder.Parent.Name, "net48");

            Assert.Equal(new[] { "SettingsPages.dll" }, Directory.GetFiles(Path.Combine(folder, "PlugIns")).Select(Path.GetFileName));

            var program = Read(Path.Combine(folder, "InfinitySeven.exe"), out var programExports);
            Assert.Contains("mainwindow.baml", program["InfinitySeven.g.resources"]);
            Assert.Contains("JalsanixInfinityStartup_NT", program["InfinitySeven.Properties.Resources.resources"]);
            Assert.Single(programExports, export => export.EndsWith("exports InfinityPluginInterface.IStartupScreen"));
            Assert.Contains("InfinitySeven.TitleBarButtons Type=ControlButton", programExports);

            var settings = Read(Path.Combine(folder, "PlugIns", "SettingsPages.dll"), out var settingsExports);
            Assert.Contains("SettingsPages.SettingPages Type=Pages", settingsExports);
            Assert.Contains("SettingsPages.SettingPages exports InfinityPluginInterface.IPlugin", settingsExports);
            Assert.Empty(new[] { "SettingsPageTitle", "SettingsContextHelp1", "SettingsHelpPage1", "LogMaxSizeError", "UnitsMetric" }
                .Except(settings["SettingsPages.Properties.Resources.resources"]));
        }

        /// <summary>
        /// Reads the names in each embedded resource, and the MEF exports and their metadata, of a built assembly.
        /// </summary>
        private static Dictionary<string, List<string>> Read(string path, out List<string> exports)
        {
            using var pe = new PEReader(File.OpenRead(path));
            var metadata = pe.GetMetadataReader();
            var resources = new Dictionary<string, List<string>>();
            var section = pe.GetSectionData(pe.PEHeaders.CorHeader.ResourcesDirectory.RelativeVirtualAddress).GetReader();
            foreach (var handle in metadata.ManifestResources)
            {
                var resource = metadata.GetManifestResource(handle);
                section.Offset = (int)resource.Offset;
                var bytes = section.ReadBytes(section.ReadInt32());
                using var reader = new ResourceReader(new MemoryStream(bytes));
                var names = new List<string>();
                var entry = reader.GetEnumerator();
                while (entry.MoveNext())
                {
                    names.Add((string)entry.Key);
                }

                resources[metadata.GetString(resource.Name)] = names;
            }

            exports = new List<string>();
            foreach (var typeHandle in metadata.TypeDefinitions)
            {
                var type = metadata.GetTypeDefinition(typeHandle);
                var typeName = metadata.GetString(type.Namespace) + "." + metadata.GetString(type.Name);
                foreach (var attributeHandle in type.GetCustomAttributes())
                {
                    var attribute = metadata.GetCustomAttribute(attributeHandle);
                    if (attribute.Constructor.Kind != HandleKind.MemberReference)
                    {
                        continue;
                    }

                    var parent = metadata.GetMemberReference((MemberReferenceHandle)attribute.Constructor).Parent;
                    var attributeName = metadata.GetString(metadata.GetTypeReference((TypeReferenceHandle)parent).Name);
                    var value = metadata.GetBlobReader(attribute.Value);
                    value.ReadUInt16();
                    if (attributeName == "ExportAttribute")
                    {
                        exports.Add(typeName + " exports " + value.ReadSerializedString().Split(',')[0]);
                    }
                    else if (attributeName == "ExportMetadataAttribute")
                    {
                        var key = value.ReadSerializedString();
                        value.ReadByte();
                        exports.Add(typeName + " " + key + "=" + value.ReadSerializedString());
                    }
                }
            }

            return resources;
        }
    }
}
