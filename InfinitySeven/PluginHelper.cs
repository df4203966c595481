/*
 * Checks a remote version list for newer modules, offers and runs an update installer, then
 * discovers and loads plugins and relays application events to them. LoadPlugIns reads the list
 * from a primary location, falling back to a second one, and compares each entry against installed
 * file versions. It then either shows a message box or goes straight to LoadPlugInsInternal. If
 * the user accepts, the installer is downloaded on a background thread and launched, and plugin
 * loading resumes when the installer exits or when any step fails. LoadPlugInsInternal composes
 * plugins with MEF on an STA thread into a shared static list, which the control getters,
 * broadcast methods and message routing then walk. Status text reaches listeners through
 * PluginLoaded, and completion is signalled through LoadComplete.
 */
namespace InfinitySeven
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;

    using InfinityCommon;
    using InfinityPluginInterface;

    using SierraControls;

    using InfinitySeven.Properties;

    /// <summary>
    /// All members are static, so the helper acts as one process-wide plugin registry with no
    /// per-instance state.
    /// </summary>
    internal class PluginHelper
    {
        #region Static Fields

        /// <summary>
        /// Cache filled on the first call to GetButtonControlList; because an empty list is the
        /// rebuild trigger, a pass that finds no buttons is repeated on the next call.
        /// </summary>
        private static readonly List<FrameworkElement> ButtonControlList = new List<FrameworkElement>();

        /// <summary>
        /// Page cache with the same fill-once rule as the button list: a rebuild runs only while it
        /// is empty.
        /// </summary>
        private static readonly List<UserControl> PageControlList = new List<UserControl>();

        /// <summary>
        /// Appended to by the loader thread in LoadPlugInsInternal and read by every broadcast
        /// method; entries stay in load order until a getter sorts the list in place by TabOrder.
        /// </summary>
        private static readonly List<PluginInfo> PlugInInstances = new List<PluginInfo>();

        /// <summary>
        /// Set in LoadPlugIns from whether a specific DLL exists under PlugIns, and picks the Suite
        /// or Standard subfolder on both update locations.
        /// </summary>
        private static bool IsSuite = false;
        /// <summary>
        /// Next percentage at which a download progress message is emitted; reset to 10 before each
        /// download and raised by 10 after each message.
        /// </summary>
        private static int reportProgress = 0;
        /// <summary>
        /// Entries whose available version is newer than the installed one; only the first entry's
        /// installer is downloaded.
        /// </summary>
        private static List<UpdateVersionInformation> availableUpdates = new List<UpdateVersionInformation>();
        /// <summary>
        /// Base location that the version list was last read from; the installer file name is
        /// appended to it to form the download URL.
        /// </summary>
        private static string address;

        #endregion

        #region Public Events

        public static event LoadCompleteEventHandler LoadComplete;

        /// <summary>
        /// Receives every status string, not only plugin names: update-check text, download
        /// progress, per-plugin loading lines and the final count.
        /// </summary>
        public static event PluginLoadedEventHandler PluginLoaded;

        #endregion

        #region Properties

        /// <summary>
        /// Assigned from the application's logger in LoadPlugIns, so the logging paths here expect
        /// LoadPlugIns to have run first.
        /// </summary>
        private static Log Logger { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Forwards a language change to each loaded plugin, in whatever order the list currently
        /// holds.
        /// </summary>
        public static void ChangeLanguage()
        {
            foreach (PluginInfo info in PlugInInstances)
            {
                info.Plugin.LanguageChanged();
            }
        }

        public static void FireLoadComplete()
        {
            if (LoadComplete != null)
            {
                LoadComplete();
            }
        }

        /// <summary>
        /// Logs the text at debug level and passes it unchanged to PluginLoaded subscribers.
        /// </summary>
        public static void FirePluginLoading(string pluginName)
        {
            Logger.LogMessage(string.Format(CultureInfo.InvariantCulture, Resources.LogLoadPlugin_NT, pluginName), LogTypes.Debug);
            if (PluginLoaded != null)
            {
                PluginLoaded(pluginName);
            }
        }

        /// <summary>
        /// Builds the button list once from ControlButton plugins in TabOrder; objects a plugin
        /// returns that are not FrameworkElements are dropped without logging.
        /// </summary>
        public static List<FrameworkElement> GetButtonControlList()
        {
            if (ButtonControlList.Count == 0)
            {
                try
                {
                    // Sorting reorders PlugInInstances itself, so later broadcasts and page
                    // building also follow TabOrder.
                    PlugInInstances.Sort(Order);
                    foreach (PluginInfo info in PlugInInstances)
                    {
                        if (info.PluginType == PluginType.ControlButton)
                        {
                            object[] pluginObjects = info.Plugin.GetPluginObjects();
                            if (pluginObjects != null)
                            {
                                foreach (object pluginObject in pluginObjects)
                                {
                                    var element = pluginObject as FrameworkElement;
                                    if (element != null)
                                    {
                                        ButtonControlList.Add(element);
                                    }
                                }
                            }
                            else
                            {
                                // A null object array is logged as an error, and that plugin adds
                                // no buttons.
                                Logger.LogMessage(string.Format(CultureInfo.InvariantCulture, Resources.LogPluginGetObjectsNull_NT, info.Plugin.PluginName), LogTypes.Error);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // An exception stops the rest of the pass; elements added before it stay
                    // cached, and because the list is no longer empty it is not rebuilt.
                    if (Logger != null)
                    {
                        Logger.LogMessage(exception.Message, LogTypes.Exception);
                    }
                }
            }

            return ButtonControlList;
        }

        /// <summary>
        /// Builds the page list once from ControlPage plugins in TabOrder, keeping only UserControl
        /// objects.
        /// </summary>
        public static List<UserControl> GetPageControlList()
        {
            if (PageControlList.Count == 0)
            {
                try
                {
                    PlugInInstances.Sort(Order);
                    foreach (PluginInfo info in PlugInInstances)
                    {
                        if (info.PluginType == PluginType.ControlPage)
                        {
                            object[] pluginObjects = info.Plugin.GetPluginObjects();
                            if (pluginObjects == null)
                            {
                                Logger.LogMessage(string.Format(CultureInfo.InvariantCulture, Resources.LogPluginGetObjectsNull_NT, info.Plugin.PluginName), LogTypes.Error);
                                continue;
                            }

                            foreach (object pluginObject in pluginObjects)
                            {
                                var element = pluginObject as UserControl;
                                if (element != null)
                                {
                                    // An unnamed page is still added; the name check only chooses
                                    // which diagnostic gets logged.
                                    if (string.IsNullOrEmpty(element.Name))
                                    {
                                        // A PluginPage can be identified in the warning by its
                                        // title; any other UserControl only yields a generic error
                                        // line.
                                        var page = element as PluginPage;
                                        if (page != null)
                                        {
                                            string message = string.Format(CultureInfo.InvariantCulture, Resources.LogPluginNoName_NT, page.PageTitle);
                                            Logger.LogMessage(message, LogTypes.Warning);
                                        }
                                        else
                                        {
                                            string message = string.Format(CultureInfo.InvariantCulture, Resources.LogPluginCastingError_NT);
                                            Logger.LogMessage(message, LogTypes.Error);
                                        }
                                    }

                                    PageControlList.Add(element);
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    if (Logger != null)
                    {
                        Logger.LogMessage(exception.Message, LogTypes.Exception);
                    }
                }
            }

            return PageControlList;
        }

        /// <summary>
        /// Entry point for startup: stores the application interface and logger that the deferred
        /// handlers and LoadPlugInsInternal rely on.
        /// </summary>
        public static void LoadPlugIns(IInternalApplicationInterface application)
        {
            ApplicationInterface = application;
            Logger = application.Logger;
            string suitePlugInPath = AppDomain.CurrentDomain.BaseDirectory + "PlugIns/ReloadingManual.dll";
            IsSuite = System.IO.File.Exists(suitePlugInPath);
            
            FirePluginLoading("Checking for updates...");
            address = "https://updates.example/Infinity7Updates/" + (IsSuite ? "Suite/" : "Standard/");
            // ReadVersionList returns null on any failure, and that null is what sends the check
            // on to the fallback location.
            var currentVersions = ReadVersionList(address);
            if (currentVersions == null)
            {
                address = "https://mirror.example/Infinity7Updates/" + (IsSuite ? "Suite/" : "Standard/");
                currentVersions = ReadVersionList(address);
            }

            // When updates exist, plugin loading is deferred to the message box handler; otherwise
            // loading starts at once.
            if (CheckForUpdates(currentVersions))
            {
                FirePluginLoading("Found Updates");
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("There are updates available for Infinity Seven.");
                sb.AppendLine("---");
                foreach (var update in availableUpdates)
                {
                    // Update entries with empty change text are left out of the message.
                    if (!string.IsNullOrEmpty(update.Changes))
                        sb.AppendLine(update.Changes);
                }
                sb.AppendLine(string.Empty);
                sb.AppendLine("Would you like to update now?");
                
                // Kept in a static field so the click handler can hide the same box later.
                sierraMessageBox = new SierraMessageBox(null);
                sierraMessageBox.Title = "Updates Available";
                sierraMessageBox.Message = sb.ToString();
                sierraMessageBox.Visibility = Visibility.Visible;
                sierraMessageBox.SierraMessageBoxButtonClicked += new EventHandler<SierraMessageBoxEventArgs>(sierraMessageBox_SierraMessageBoxButtonClicked);
            }
            else
            LoadPlugInsInternal(ApplicationInterface);
        }

        /// <summary>
        /// Hides the box; on Yes the download starts on a separate STA thread, and any other answer
        /// goes straight to plugin loading.
        /// </summary>
        static void sierraMessageBox_SierraMessageBoxButtonClicked(object sender, SierraMessageBoxEventArgs e)
        {
            sierraMessageBox.Visibility = Visibility.Hidden;
            if (e.Result == SierraMessageBoxResult.Yes)
            {
                ThreadStart ts = new ThreadStart(() =>
                    {
                        using (WebClient client = new WebClient())
                        {
                            try
                            {
                                // Only the first pending update's installer is fetched, even when
                                // several entries are newer.
                                string installer = availableUpdates[0].Installer;
                                string serverpath = address + installer;
                                // The download folder is LocalApplicationData plus the assembly's
                                // company name with spaces turned into underscores, e.g. "My Co"
                                // becomes "My_Co\"; client_DownloadFileCompleted rebuilds the same
                                // path, so the two must stay identical.
                                string companyName = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute), false)).Company;
                                companyName = companyName.Replace(" ", "_");
                                string AppRoot = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + companyName + "\\";
                                FirePluginLoading("Downloading " + installer);
                                client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ClientOnDownloadProgressChanged);
                                // Resetting the threshold means the first progress message appears
                                // once the download reaches 10 percent.
                                reportProgress = 10;
                                System.IO.Directory.CreateDirectory(AppRoot);
                                client.DownloadFileAsync(new Uri(serverpath), AppRoot + installer);
                            }
                            catch (WebException)
                            {
                                // Only failures raised synchronously land here; failures during
                                // the asynchronous transfer arrive in
                                // client_DownloadFileCompleted, and either way plugins still get
                                // loaded.
                                FirePluginLoading("Download Failed");
                                LoadPlugInsInternal(ApplicationInterface);
                            }
                        }
                    });
                var downloadThread = new Thread(ts);
                downloadThread.SetApartmentState(ApartmentState.STA);
                downloadThread.Start();
            }
            else
                LoadPlugInsInternal(ApplicationInterface);
        }

        /// <summary>
        /// Throttles progress text: with reportProgress 10, a 9% event fails 9 &lt; 9, while a 10%
        /// event passes 9 &lt; 10, prints "Downloading : 10%" and raises the threshold to 20.
        /// Because the threshold rises only 10 per message, a jump to 45% prints once and sets it
        /// to 30, so 46% prints again.
        /// </summary>
        static void ClientOnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs downloadProgressChangedEventArgs)
        {
            if (reportProgress - 1 < downloadProgressChangedEventArgs.ProgressPercentage)
            {
                reportProgress += 10;
                FirePluginLoading("Downloading : " + downloadProgressChangedEventArgs.ProgressPercentage + "%");
            }
        }

        static void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A failed or cancelled download does not block startup; plugins load with the
            // installed versions.
            if (e.Error != null || e.Cancelled)
            {
                FirePluginLoading("Download Failed");
                LoadPlugInsInternal(ApplicationInterface);
                return;
            }

            FirePluginLoading("Download Complete. Launching Installer");
            string companyName = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute), false)).Company;
            companyName = companyName.Replace(" ", "_");
            string AppRoot = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + companyName + "\\";
            // Must resolve to the same file the click handler passed to DownloadFileAsync.
            string installerPath = AppRoot + availableUpdates[0].Installer;

            // UseShellExecute lets the shell launch the downloaded installer as a separate
            // process.
            Process exeProcess = Process.Start(new ProcessStartInfo
            {
                FileName = installerPath,
                UseShellExecute = true
            });

            // Process.Start can return null when no new process is created; in that case loading
            // continues immediately instead of waiting for Exited.
            if (exeProcess != null)
            {
                // Exited is only raised when EnableRaisingEvents is set, and plugin loading
                // depends on that event.
                exeProcess.EnableRaisingEvents = true;
                exeProcess.Exited += new EventHandler(InstallerExited);
                
                FirePluginLoading("Exit Infinity");
            }
            else
                LoadPlugInsInternal(ApplicationInterface);
        }

        /// <summary>
        /// Resumes normal plugin loading once the installer process has ended.
        /// </summary>
        static void InstallerExited(object sender, EventArgs e)
        {
            LoadPlugInsInternal(ApplicationInterface);
        }

        private static bool CheckForUpdates(List<UpdateVersionInformation> currentVersions)
        {
            if (currentVersions != null)
            {
                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                foreach (UpdateVersionInformation currentVersion in currentVersions)
                {
                    string fileName = currentVersion.Path.Replace("{Root}", baseDir) + currentVersion.ModuleName;
                    System.Version installedVersion;
                    if (System.IO.File.Exists(fileName))
                    {
                        FileVersionInfo installedfileVersion = FileVersionInfo.GetVersionInfo(fileName);
                        installedVersion = new System.Version(installedfileVersion.ProductMajorPart, installedfileVersion.ProductMinorPart, installedfileVersion.ProductBuildPart, installedfileVersion.ProductPrivatePart);
                    }
                    else
                    {
                        if (currentVersion.MustExist)
                            continue;
                        else
                            installedVersion = new System.Version(0, 0, 0, 0);
                    }

                    System.Version availableVersion;
                    if (!System.Version.TryParse(currentVersion.AvailableVersion, out availableVersion))
                        availableVersion = new System.Version(0, 0, 0, 0);
                    if (installedVersion < availableVersion)
                        availableUpdates.Add(currentVersion);
                }

            }
            // The result counts everything in availableUpdates, which this method only appends to.
            return availableUpdates.Count > 0;
        }

        /// <summary>
        /// Deserializes UpdateInfo.xml under the given base as a list with DataContractSerializer,
        /// with DTD processing prohibited; any exception yields null, which callers treat as
        /// unreachable.
        /// </summary>
        private static List<UpdateVersionInformation> ReadVersionList(string address)
        {
            List<UpdateVersionInformation> ret = null;
            try
            {
                using (XmlTextReader updateDataXMLReader = new XmlTextReader(address + "UpdateInfo.xml"))
                {
                    updateDataXMLReader.DtdProcessing = DtdProcessing.Prohibit;
                    DataContractSerializer dataContractSerializer = new DataContractSerializer(typeof(List<UpdateVersionInformation>));
                    ret = (List<UpdateVersionInformation>)dataContractSerializer.ReadObject(updateDataXMLReader);
                }
            }
            catch (WebException)
            {
                ret = null;
            }
            catch (System.Exception)
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Does its work on a new STA thread and returns immediately, so callers learn of
        /// completion through LoadComplete.
        /// </summary>
        public static void LoadPlugInsInternal(IInternalApplicationInterface application)
        {
            string directory = Directory.GetCurrentDirectory();

            string[] plugInFiles = Directory.GetFiles(directory + "\\PlugIns", "*.dll");
            string[] messageFiles = Directory.GetFiles(directory, "*.dll");

            var allfiles = new List<string>();
            allfiles.AddRange(messageFiles);
            allfiles.AddRange(plugInFiles);

            int loadCount = 0;

            ThreadStart ts = new ThreadStart(delegate
            {
                // The catalog takes exports from this assembly, the current directory and its
                // PlugIns subfolder; disposing it and the container ends each load pass.
                using (var plugInCatalog = new AggregateCatalog())
                {
                    // Add the current assebmly to get any exports in there
                    plugInCatalog.Catalogs.Add(new AssemblyCatalog(typeof(MainWindow).Assembly));

                    // Add in the directory catalog to get any exports
                    plugInCatalog.Catalogs.Add(new DirectoryCatalog(directory));
                    plugInCatalog.Catalogs.Add(new DirectoryCatalog(directory + "\\PlugIns"));
                    using (CompositionContainer container = new CompositionContainer(plugInCatalog))
                    {
                        try
                        {
                            // Composition fills the application's Plugins imports; a failure is
                            // logged with its inner message, and loading goes on with whatever
                            // imports are present.
                            container.ComposeParts(new[] { application });
                        }
                        catch (Exception exception)
                        {
                            Logger.LogMessage(string.Format(CultureInfo.InvariantCulture, Resources.LogLoadPluginUnexpected_NT, exception.Message), LogTypes.Error);

                            if (exception.InnerException != null)
                            {
                                Logger.LogMessage(string.Format(CultureInfo.InvariantCulture, Resources.AppLogInnerException_NT, exception.InnerException.Message), LogTypes.Error);
                            }
                        }

                        var names = new List<string>();
                        foreach (Lazy<IPlugin, IPlugin2Data> lazyPlugin in application.Plugins)
                        {
                            // Reading Value creates the plugin; each non-null one is initialized
                            // with the application before it is recorded.
                            IPlugin plugin = lazyPlugin.Value;
                            if (plugin != null)
                            {
                                plugin.InitializePlugin(application);
                                loadCount++;

                                // Plugins that do not implement IInternalPluginInterface get
                                // Int32.MaxValue and so sort after all ordered ones.
                                int order = Int32.MaxValue;
                                var plugInOrder = plugin as IInternalPluginInterface;
                                if (plugInOrder != null)
                                {
                                    order = plugInOrder.TabOrder;
                                }

                                string plugInMessage = string.Format(CultureInfo.InvariantCulture, Resources.AppLoadingPlugin_NT, plugin.PluginName, lazyPlugin.Metadata.Type);
                                FirePluginLoading(plugInMessage);
                                var info = new PluginInfo { Plugin = plugin, TabOrder = order, PluginType = plugin.PluginType };
                                PlugInInstances.Add(info);
                                names.Add(info.Plugin.PluginName);
                            }
                        }
                    }
                }

                // Raised on the loader thread, before the count message; subscribers that touch
                // WPF elements owned by another thread must marshal to it.
                FireLoadComplete();
                
                {
                    // The plural suffix is empty only for exactly one plugin; 0 or 3 loaded both
                    // get the plural resource.
                    string message = string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.AppLoadedPlugin_NT,
                        loadCount,
                        loadCount == 1 ? string.Empty : Resources.AppLoadedPlural_NT);
                    FirePluginLoading(message);
                }
            });

            Thread t = new Thread(ts);
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        /// <summary>
        /// Builds the full name list first so that each plugin's AllPluginsLoaded call sees every
        /// loaded name, including its own.
        /// </summary>
        public static void PlugInsLoaded()
        {
            var names = new Collection<string>();
            foreach (PluginInfo info in PlugInInstances)
            {
                names.Add(info.Plugin.PluginName);
            }

            foreach (PluginInfo info in PlugInInstances)
            {
                info.Plugin.AllPluginsLoaded(names);
            }
        }

        /// <summary>
        /// Broadcasts the new selection to each loaded plugin in current list order.
        /// </summary>
        public static void SelectedFirearmChanged(Firearm selected)
        {
            foreach (PluginInfo info in PlugInInstances)
            {
                info.Plugin.SelectedFirearmChanged(selected);
            }
        }

        /// <summary>
        /// Delivers only to plugins whose PluginName appears in Destinations; a message with no
        /// matching name goes nowhere, and plugins sharing a name each receive it.
        /// </summary>
        public static void SendPluginMessage(PluginMessage envelope)
        {
            foreach (PluginInfo info in PlugInInstances)
            {
                if (envelope.Destinations.Contains(info.Plugin.PluginName))
                {
                    info.Plugin.ReceivePluginMessage(envelope);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Comparison for List.Sort: nulls sort first, then ascending TabOrder. For example, 2
        /// against 5 gives a negative result, so 2 comes first; equal orders return 0, and
        /// List.Sort does not keep such ties in their original order.
        /// </summary>
        private static int Order(PluginInfo pi1, PluginInfo pi2)
        {
            if (pi1 == null)
            {
                return pi2 == null ? 0 : -1;
            }

            if (pi2 == null)
            {
                return 1;
            }

            return pi1.TabOrder.CompareTo(pi2.TabOrder);
        }

        #endregion

        #region Nested Types

        #region Delegates

        public delegate void LoadCompleteEventHandler();

        public delegate void PluginLoadedEventHandler(string pluginName);
        private static SierraMessageBox sierraMessageBox;
        /// <summary>
        /// Stored by LoadPlugIns so the deferred paths (click handler, download completion,
        /// installer exit) can still call LoadPlugInsInternal.
        /// </summary>
        private static IInternalApplicationInterface ApplicationInterface;

        #endregion

        #endregion
    }
}
