/*
 * Hosts the application shell and acts as the interface plugins call back into for settings,
 * encryption, firearm storage, language, navigation and window control. Startup runs from the
 * constructor: it sets the saved culture, fills the colour list, composes plugins from this
 * assembly and the working directory, and shows the startup control. Two flags make whichever of
 * "start animation finished" and "plugins finished loading" happens second run the final step,
 * which attaches title-bar buttons, hides the start screen and initializes pages. If encryption is
 * on, a password prompt must succeed before firearm configurations and plugins are loaded.
 * Settings live in the shared AppData store, keyed by context, and firearms are serialized to
 * per-user isolated storage either compressed or encrypted with the internal password.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;
using InfinityCommon;
using InfinityPluginInterface;
using Xceed.Wpf.Toolkit;

namespace InfinitySeven
{
    /// <summary>
    /// Main Infinity Seven Window.  This is the starting point of the Infinity Seven ballistics program.
    /// </summary>
    public partial class MainWindow : IDisposable, IInternalApplicationInterface
    {
        /// <summary>
        /// Filled once in the constructor with 26 named colours and exposed through
        /// AvailableColors. It is readonly, so bindings always see this same instance.
        /// </summary>
        private readonly ObservableCollection<ColorItem> availableColors = new ObservableCollection<ColorItem>();

        /// <summary>
        /// Known value used to verify that the entered password is the one that was expected.
        /// </summary>
        private const string UserEncrypted = "UserEncryptionEnabled";

        /// <summary>
        /// Stored in this window's own settings context as a nullable bool. A missing value means
        /// encryption was never configured; UseEncryption reads that as false, while
        /// ChangeEncryptionSetting treats it as a separate case.
        /// </summary>
        private const string UseEncryptionSetting = "UseEncryption";

        /// <summary>
        /// Context name used for saving and retrieving firearm configurations.
        /// </summary>
        private const string FirearmContext = "FirearmData";

        /// <summary>
        /// Context name used for saving and retrieving the culture information.
        /// </summary>
        private const string CultureKey = "Language";

        /// <summary>
        ///  Array of supported languages.
        /// </summary>
        private readonly string[] lang;

        /// <summary>
        /// Active dialog box (if any) --Close the dialog box when shutting down the application.
        /// </summary>
        private SierraMessageBox sierraMessageBox;

        /// <summary>
        /// Active password entry box (if any)  -- Close the password box when shutting down the application.
        /// </summary>
        private SierraPasswordBox passwordBox;

        /// <summary>
        /// Active activation control.
        /// </summary>
        private Window activationPage;

        /// <summary>
        /// Composition container holding the plugins.
        /// </summary>
        private CompositionContainer container;

        /// <summary>
        /// External password.
        /// </summary>
        private SecureString externalPassword;

        /// <summary>
        /// Internal password.
        /// </summary>
        private SecureString internalPassword;

        /// <summary>
        /// Name of the page that was active before the last JumpToPage. JumpToPreviousPage consumes
        /// it and then clears it, so only one step back is remembered.
        /// </summary>
        private string lastPage;

        /// <summary>
        /// Whether all plugins have finished loading.
        /// </summary>
        private bool pluginLoadComplete;

        /// <summary>
        /// Whether the start screen animation has finished.
        /// </summary>
        private bool startScreenAnimationComplete;

        /// <summary>
        /// Cached list of supported cultures.
        /// </summary>
        private Collection<CultureInfo> supportedLanguages;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // Logged before anything else, so the log shows the running version even if later
            // startup steps fail.
            Logger.LogMessage(
                string.Format(CultureInfo.InvariantCulture, Properties.Resources.JalsanixInfinityStartup_NT, Version.FullVersion),
                LogTypes.Success);
            // Created empty before settings or plugins exist. LoadFirearmConfigurations fills it
            // only after startup has decided whether a password is needed.
            FirearmList = new List<Firearm>();

            try
            {
                // en-US is always the first entry, and the configured list is appended after it.
                // For example, "fr-FR, de-DE" splits into "en-US", "fr-FR" and " de-DE". The
                // whitespace on entries is removed later, when SupportedLanguages trims each one.
                string languages = "en-US," + Properties.Settings.Default.LanguageSupport;
                lang = languages.Split(',');
            }
            catch (Exception exception)
            {
                // If the setting cannot be read, the language list falls back to a fixed set of
                // culture codes so that language selection still has choices.
                Logger.LogMessage(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        Properties.Resources.AppLogSupportLanguage_NT,
                        exception.Message),
                    LogTypes.Warning);
                lang = new[] { "en-US", "bg-BG", "zh-CHS", "fr-FR", "de-DE", "it-IT", "ko-KR", "ru-RU", "es-ES" };
            }

            Logger.LogMessage(Properties.Resources.AppLogUserInterfaceCreated, LogTypes.Debug);
            InitializeComponent();
            // The window stays hidden while settings and culture are applied; StartInfinity makes
            // it visible again at the end of the constructor.
            Visibility = Visibility.Hidden;

            // The culture is stored under the window's own context. On the first run nothing is
            // stored yet, so en-US is written and saved at once, and the next start finds a value.
            var cultureName = GetSetting(CultureKey) as string;
            if (string.IsNullOrEmpty(cultureName))
            {
                var defaultCulture = new CultureInfo("en-US");
                SetSetting(CultureKey, defaultCulture.ToString());
                SaveSettings();
                cultureName = "en-US";
            }

            // CurrentLanguage is still null at this point, so the culture never compares equal and
            // is always applied. This updates thread cultures, localized values, pages and
            // plugins.
            ChangeApplicationLanguage(new CultureInfo(cultureName));

            var copyright =
                Properties.Resources.Copyrights_NT ==
                Properties.Resources.CopyrightsTranslated ?
                Properties.Resources.Copyrights_NT :
                (Properties.Resources.Copyrights_NT
                 + Properties.Resources.AppOpenParenthesis_NT
                 + Properties.Resources.CopyrightsTranslated
                 + Properties.Resources.AppCloseParenthesis_NT);
            CopyrightLabel.Text = copyright;

            // The list order here is the order in which the colours appear to anything bound to
            // AvailableColors. The names are display labels stored with each colour.
            var colors = new[]
            {
                new ColorItem(Color.FromRgb(255, 0, 0), "Red"),
                new ColorItem(Color.FromRgb(255, 128, 0), "Orange"),
                new ColorItem(Color.FromRgb(0, 255, 0), "Green"),
                new ColorItem(Color.FromRgb(0, 255, 255), "Cyan"),
                new ColorItem(Color.FromRgb(128, 0, 96), "Blueish red"),
                new ColorItem(Color.FromRgb(0, 0, 255), "Blue"),
                new ColorItem(Color.FromRgb(100, 0, 192), "Purple"),
                new ColorItem(Color.FromRgb(128, 128, 255), "Violet"),
                new ColorItem(Color.FromRgb(255, 0, 255), "Magenta"),
                new ColorItem(Color.FromRgb(255, 0, 128), "Salmon"),
                new ColorItem(Color.FromRgb(255, 255, 0), "Yellow"),
                new ColorItem(Color.FromRgb(170, 255, 0), "Greenish yellow"),
                new ColorItem(Color.FromRgb(0, 192, 128), "Blueish green"),
                new ColorItem(Color.FromRgb(0, 128, 255), "Light Blue"),
                new ColorItem(Color.FromRgb(128, 0, 0), "Dark Red"),
                new ColorItem(Color.FromRgb(128, 96, 0), "Brown"),
                new ColorItem(Color.FromRgb(128, 128, 0), "Dark Yellow green"),
                new ColorItem(Color.FromRgb(96, 128, 0), "Dark Green yellow"),
                new ColorItem(Color.FromRgb(0, 128, 0), "Dark Green"),
                new ColorItem(Color.FromRgb(0, 148, 96), "Dark Green blue"),
                new ColorItem(Color.FromRgb(16, 148, 138), "Dark Cyan"),
                new ColorItem(Color.FromRgb(0, 96, 128), "Dark Blue green"),
                new ColorItem(Color.FromRgb(0, 0, 128), "Dark Blue"),
                new ColorItem(Color.FromRgb(96, 96, 128), "Periwinkle"),
                new ColorItem(Color.FromRgb(255, 255, 255), "White"),
                new ColorItem(Color.FromRgb(0, 0, 0), "Black")
            };

            foreach (var colorItem in colors)
            {
                availableColors.Add(colorItem);
            }

            // Runs at the end of the constructor, so plugin composition and the startup control
            // are already in place by the time the application shows the window.
            StartInfinity();
        }

        /// <summary>
        /// DataChanged data event.
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// Gets full version.
        /// </summary>
        public string AppFullVersion
        {
            get { return Version.FullVersion; }
        }

        /// <summary>
        /// Gets application name.
        /// </summary>
        public string AppName
        {
            get { return "Sierra Infinity"; }
        }

        /// <summary>
        /// Gets application version.
        /// </summary>
        public string AppVersion
        {
            get { return Version.DisplayVersion; }
        }

        /// <summary>
        /// Gets list of available colors.
        /// </summary>
        public ObservableCollection<ColorItem> AvailableColors
        {
            get { return availableColors; }
        }

        /// <summary>
        /// Gets current language.
        /// </summary>
        public CultureInfo CurrentLanguage { get; private set; }

        /// <summary>
        /// Gets list of firearms.
        /// </summary>
        public List<Firearm> FirearmList { get; private set; }

        /// <summary>
        /// Gets a value indicating whether application settings are dirty or not.
        /// </summary>
        public bool IsSettingsDirty
        {
            // Reflects the flag kept by AppData. SaveSettings writes to storage only while this is
            // true.
            get { return AppData.Instance.SettingsDirty; }
        }

        /// <summary>
        /// Gets the shared logger for the application.
        /// </summary>
        public Log Logger
        {
            // Fetched from the running application object on each access, which requires
            // Application.Current to be this program's App type.
            get { return ((App)Application.Current).Logger; }
        }

        /// <summary>
        /// Gets plugins.
        /// </summary>
        [ImportMany]
        public IEnumerable<Lazy<IPlugin, IPlugin2Data>> Plugins { get; private set; }

        /// <summary>
        /// Gets selected firearm.
        /// </summary>
        public Firearm SelectedFirearm { get; private set; }

        /// <summary>
        /// Gets or sets start screen control.  This is the startup control that starts when loading the application.
        /// </summary>
        public UserControl StartScreenControl { get; set; }

        /// <summary>
        /// Gets the startup screen.
        /// </summary>
        [Import(typeof(IStartupScreen))]
        public IStartupScreen StartupScreen { get; private set; }

        /// <summary>
        /// Gets the supported cultures.
        /// </summary>
        public Collection<CultureInfo> SupportedLanguages
        {
            // Built on the first access and then cached, so the culture parsing and any error
            // logging happen only once per run.
            get
            {
                if (supportedLanguages == null)
                {
                    supportedLanguages = new Collection<CultureInfo>();
                    foreach (string l in lang)
                    {
                        try
                        {
                            // Each code is trimmed before parsing. A code that CultureInfo rejects
                            // is logged and skipped, so the collection can hold fewer entries than
                            // the raw list.
                            supportedLanguages.Add(new CultureInfo(l.Trim()));
                        }
                        catch (Exception exception)
                        {
                            Logger.LogMessage(
                                String.Format(
                                    CultureInfo.InvariantCulture,
                                    Properties.Resources.CultureException_NT,
                                    l,
                                    exception.Message),
                                LogTypes.Error);
                            continue;
                        }
                    }
                }

                return supportedLanguages;
            }
        }

        /// <summary>
        /// Gets a value indicating whether encryption is enabled or not.
        /// </summary>
        public bool UseEncryption
        {
            get
            {
                // The cast succeeds on a stored bool or on null. Null means the setting was never
                // written, and the method then returns false.
                bool? result = (bool?)GetSetting(UseEncryptionSetting);

                return result ?? false;
            }
        }

        /// <summary>
        /// Disables the main content while the activation dialog is open. ActivationPageClosed
        /// re-enables it and drops the reference when the dialog closes.
        /// </summary>
        public void ActivateApplication()
        {
            activationPage = new ActivationDialog(this);
            activationPage.Closed += ActivationPageClosed;

            MainUIContent.IsEnabled = false;
            activationPage.Show();
        }

        /// <summary>
        /// Shows the activation dialog.
        /// </summary>
        public void ActivateInfinity()
        {
            // Logs the activation request and then opens the same dialog through
            // ShowActivationDialog.
            Logger.LogMessage(
                Properties.Resources.LogAppActivated_NT, LogTypes.Information);

            ShowActivationDialog();
        }

        /// <summary>
        /// Changing the language of C# application.
        /// </summary>
        /// <param name="cultureInfo">Name of language.</param>
        public void ChangeApplicationLanguage(CultureInfo cultureInfo)
        {
            // Does nothing for null or for the culture already in use, so choosing the current
            // language again does not notify pages and plugins a second time. CurrentLanguage is
            // updated only after ChangeLanguage has run.
            if (cultureInfo != null && !cultureInfo.Equals(CurrentLanguage))
            {
                ChangeLanguage(cultureInfo);
                CurrentLanguage = cultureInfo;
            }
        }

        /// <summary>
        /// Change encryption setting.
        /// </summary>
        /// <param name="useEncryption">if set to <c>true</c> [use encryption].</param>
        public void ChangeEncryptionSetting(bool useEncryption)
        {
            // A new password box replaces any earlier one in the field. The button handler later
            // clears the field once the dialog has finished.
            passwordBox = new SierraPasswordBox { UseEncryption = useEncryption };

            // There are three cases. If a stored value differs from the request, the user is
            // prompted. If the stored value equals the request, the box is created but never
            // shown. If no value is stored, enabling prompts for a new password and disabling
            // simply records false.
            bool? result = (bool?)GetSetting(UseEncryptionSetting);

            if (result != null)
            {
                if (useEncryption != result.GetValueOrDefault())
                {
                    // Turning encryption on asks only for a new password and its confirmation,
                    // because no current password exists yet; the forgot-password link is blanked.
                    if (useEncryption)
                    {
                        passwordBox.ForgotPasswordText = string.Empty;
                        passwordBox.PasswordVisibility = Visibility.Collapsed;
                        passwordBox.NewPasswordVisibility = Visibility.Visible;
                        passwordBox.ConfirmPasswordVisibility = Visibility.Visible;
                        passwordBox.SierraPasswordBoxButtonClicked += PasswordBoxSierraPasswordBoxButtonClicked;
                        passwordBox.Visibility = Visibility.Visible;
                        passwordBox.Title = Properties.Resources.PasswordEnterNew;
                        passwordBox.WarningText = Properties.Resources.PasswordAddWarning;
                    }
                    else
                    {
                        // Turning encryption off asks only for the current password, which the
                        // handler checks against the stored verification phrase before it changes
                        // anything.
                        passwordBox.Title = Properties.Resources.PasswordEnterCurrent;
                        passwordBox.WarningText = Properties.Resources.PasswordUnEncrypt;
                        passwordBox.PasswordVisibility = Visibility.Visible;
                        passwordBox.NewPasswordVisibility = Visibility.Collapsed;
                        passwordBox.ConfirmPasswordVisibility = Visibility.Collapsed;
                        passwordBox.SierraPasswordBoxButtonClicked += PasswordBoxSierraPasswordBoxButtonClicked;
                        passwordBox.Visibility = Visibility.Visible;
                    }

                    return;
                }
            }
            else
            {
                if (useEncryption)
                {
                    passwordBox.PasswordVisibility = Visibility.Collapsed;
                    passwordBox.NewPasswordVisibility = Visibility.Visible;
                    passwordBox.ConfirmPasswordVisibility = Visibility.Visible;
                    passwordBox.SierraPasswordBoxButtonClicked += PasswordBoxSierraPasswordBoxButtonClicked;
                    passwordBox.Visibility = Visibility.Visible;
                    passwordBox.Title = Properties.Resources.PasswordEnterNew;
                    passwordBox.WarningText = Properties.Resources.PasswordAddWarning;
                }
                else
                {
                    // Only the in-memory setting changes here; it reaches storage on the next
                    // SaveSettings call.
                    SetSetting(UseEncryptionSetting, false);
                }
            }
        }

        /// <summary>
        /// Changeing the culture name for the application and notify the plugins to change their language.
        /// </summary>
        /// <param name="cultureInfo">Culture info.</param>
        public void ChangeLanguage(CultureInfo cultureInfo)
        {
            if (cultureInfo != null)
            {
                // The stored culture is written only when it differs, so reapplying the saved
                // language does not rewrite the setting.
                var savedCulture = GetSetting(CultureKey) as string;
                if (savedCulture != cultureInfo.ToString())
                {
                    SetSetting(CultureKey, cultureInfo.ToString());
                }

                // Both cultures are set on the calling thread. Generated resource properties such
                // as Properties.Resources look up text by the UI culture, and UpdateValues then
                // refreshes the localized values bound in the XAML.
                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = cultureInfo;
                WpfLocalization.LocalizationManager.UpdateValues();

                var copyright =
                    Properties.Resources.Copyrights_NT ==
                    Properties.Resources.CopyrightsTranslated ?
                    Properties.Resources.Copyrights_NT :
                    (Properties.Resources.Copyrights_NT
                     + Properties.Resources.AppOpenParenthesis_NT
                     + Properties.Resources.CopyrightsTranslated
                     + Properties.Resources.AppCloseParenthesis_NT);
                CopyrightLabel.Text = copyright;

                // Pages are told first, then plugins, and both after the thread culture has
                // changed, so any text they reload comes out in the new language.
                PagesControl.ChangeLanguage();
                PluginHelper.ChangeLanguage();

            }
        }

        /// <summary>
        /// Decrypting data using external password.
        /// </summary>
        /// <param name="data">Data to decrypt.</param>
        /// <returns>Decrypted data.</returns>
        public string DecryptData(string data)
        {
            // The external password serves data that other callers ask to encrypt. The internal
            // password is kept for firearm files and for the stored verification phrase.
            return DecryptData(externalPassword, data);
        }

        /// <summary>
        /// Decrypting data using internal password.
        /// </summary>
        /// <param name="data">Data to decrypt.</param>
        /// <returns>Decrypted data.</returns>
        public string DecryptDataInternal(string data)
        {
            return DecryptData(internalPassword, data);
        }

        /// <summary>
        /// Standard dispose pattern. The managed cleanup lives in Dispose(bool), and finalization
        /// is suppressed because that cleanup has already run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Uses the external password, the same one DecryptData uses, so data encrypted through
        /// this pair can only be read back through it.
        /// </summary>
        public string EncryptData(string data)
        {
            return EncryptData(externalPassword, data);
        }

        /// <summary>
        /// Uses the internal password, the same one used for firearm files and the verification
        /// phrase.
        /// </summary>
        public string EncryptDataInternal(string data)
        {
            return EncryptData(internalPassword, data);
        }

        /// <summary>
        /// Callers pass their own context name, which keeps their keys apart from this window's
        /// settings and from the firearm list.
        /// </summary>
        public object GetSetting(string contextName, string key)
        {
            return AppData.Instance.GetSetting(contextName, key);
        }

        public string[] GetSettingKeys(string contextName)
        {
            return AppData.Instance.GetSettingKeys(contextName);
        }

        /// <summary>
        /// Shows the active page's help content, or generic help when the page supplies none. The
        /// main content stays disabled until HelpWindowHelpClosed re-enables it.
        /// </summary>
        public void HelpApplication()
        {
            Logger.LogMessage(
                Properties.Resources.AppHelpRequest_NT, LogTypes.Debug);
            var current = PagesControl.GetHelpContent();
            // Cleared first so that only one help element is shown at a time.
            HelpWindow.HelpContent.Children.Clear();
            if (current != null)
            {
                HelpWindow.HelpContent.Children.Add(current);
            }
            else
            {
                current = new GenericHelp();
                HelpWindow.HelpContent.Children.Add(current);
            }

            HelpWindow.Visibility = Visibility.Visible;
            MainUIContent.IsEnabled = false;
        }

        public void JumpToPage(string pageName)
        {
            // The current page is recorded before the jump so JumpToPreviousPage can return to it.
            // The index is the position of the first page with a matching name in the plugin
            // helper's list; for pages A, B and C, the name "C" gives index 2.
            lastPage = PagesControl.ActivePageName;
            int index = 0;
            foreach (var element in PluginHelper.GetPageControlList())
            {
                // Every element in the page list is cast to PluginPage; an element of any other
                // type throws InvalidCastException.
                var page = (PluginPage)element;
                if (page.Name == pageName)
                {
                    break;
                }

                index++;
            }

            PagesControl.JumpToPage(index);
        }

        /// <summary>
        /// Uses the same name match as JumpToPage, so callers can check that a page exists before
        /// jumping to it.
        /// </summary>
        public bool DoesPageExist(string pageName)
        {
            foreach (var element in PluginHelper.GetPageControlList())
            {
                var page = (PluginPage)element;
                if (page.Name == pageName)
                {
                    return true;
                }
            }

            return false;
        }

        public void JumpToPreviousPage()
        {
            // JumpToPage records the current page as lastPage, and the line after it then clears
            // lastPage. A second call in a row therefore does nothing, instead of switching back
            // and forth between two pages.
            if (!string.IsNullOrEmpty(lastPage))
            {
                JumpToPage(lastPage);
            }

            lastPage = string.Empty;
        }

        /// <summary>
        /// Loading a firearm configuration
        /// </summary>
        /// <param name="baseFirearmName">Base name of firearm.</param>
        /// <returns>Firearm configuration.</returns>
        public Firearm LoadFirearm(string baseFirearmName)
        {
            // The key doubles as the file name, so key "Firearm00000003" reads
            // "Firearm00000003.dat" from the per-user, per-assembly isolated store. Any failure,
            // such as a missing file, a wrong password or bad XML, is logged, and the method
            // returns null.
            try
            {
                var serializer = new DataContractSerializer(typeof(Firearm));
                using (var store = IsolatedStorageFile.GetUserStoreForAssembly())
                using (var stream = store.OpenFile(baseFirearmName + ".dat", FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var streamReader = new StreamReader(stream);

                    string readString = streamReader.ReadToEnd();

                    // Whether the file is decrypted or decompressed depends on the current
                    // encryption setting. Files must therefore be rewritten whenever that setting
                    // changes, which the password handler does by calling SaveFirearms.
                    string value = UseEncryption
                        ? DecryptData(internalPassword, readString)
                        : EncryptionHelper.Decompress(readString);

                    using (var stringReader = new StringReader(value))
                    {
                        var xmlReader = XmlReader.Create(stringReader);
                        var tempFirearm = serializer.ReadObject(xmlReader) as Firearm;
                        // If deserialization yields something that is not a Firearm, control falls
                        // through to the null return at the end of the method.
                        if (tempFirearm != null)
                        {
                            return tempFirearm;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogMessage(
                    string.Format(
                        CultureInfo.InvariantCulture, Properties.Resources.LogLoadException_NT, baseFirearmName, exception.Message), LogTypes.Error);
            }

            return null;
        }

        /// <summary>
        /// Reloading local data.
        /// </summary>
        public void LoadSettings()
        {
            // Reloads the shared settings store; values changed in memory and not yet saved are
            // whatever AppData's reload leaves them.
            AppData.Instance.Reload();
        }

        /// <summary>
        /// Maximize the application.
        /// </summary>
        public void MaximizeApplication()
        {
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Gets a message from anywhere and sends it to a plugin.
        /// </summary>
        /// <param name="envelope">Convert object.</param>
        public void SendPluginMessage(PluginMessage envelope)
        {
            // Routes the message through PluginHelper, which decides which plugin receives it.
            PluginHelper.SendPluginMessage(envelope);
        }

        /// <summary>
        /// Minimize the application.
        /// </summary>
        public void MinimizeApplication()
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Removing a setting.
        /// </summary>
        /// <param name="contextName">Context name.</param>
        /// <param name="key">Settings key.</param>
        public void RemoveSetting(string contextName, string key)
        {
            // Removes the key only from the shared store. The caller must call SaveSettings to
            // persist the removal.
            AppData.Instance.RemoveSetting(contextName, key);
        }

        /// <summary>
        /// Restoring the application window to a less than full screen size.
        /// </summary>
        public void RestoreApplication()
        {
            WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Saving the firearm configuration
        /// </summary>
        /// <param name="firearm">Firearm configuration.</param>
        public void SaveFirearm(Firearm firearm)
        {
            // A null firearm is ignored, and nothing is written.
            if (firearm != null)
            {
                // Called before every save, so the selected firearm's bullets are refreshed from
                // AppData's active bullets even when a different firearm is the one being saved.
                UpdateBullets();
                // The key comes from the firearm's position in FirearmList, padded to eight
                // digits; index 3 gives "Firearm00000003". The padding makes a sort of the keys
                // follow list order, which LoadFirearmConfigurations relies on.
                string parameterKey = "Firearm" + FirearmList.IndexOf(firearm).ToString("D8", CultureInfo.InvariantCulture);
                // The settings entry maps the key to the firearm's display name, while the full
                // object goes into the .dat file named after the key.
                SetSetting(FirearmContext, parameterKey, firearm.Name);

                var serializer = new DataContractSerializer(typeof(Firearm));

                var stringBuilder = new StringBuilder();
                using (var xmlWriter = XmlWriter.Create(stringBuilder))
                {
                    serializer.WriteObject(xmlWriter, firearm);
                    xmlWriter.Flush();
                }

                // Encrypted with the internal password when encryption is on, otherwise
                // compressed. This mirrors the choice made in LoadFirearm.
                string convertedString = UseEncryption
                    ? EncryptData(internalPassword, stringBuilder.ToString())
                    : EncryptionHelper.Compress(stringBuilder.ToString());

                var store = IsolatedStorageFile.GetUserStoreForAssembly();
                // FileMode.Create replaces any existing file for this key, so each save leaves
                // only the latest serialized firearm.
                using (var stream = store.OpenFile(parameterKey + ".dat", FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                {
                    var streamWriter = new StreamWriter(stream);
                    streamWriter.Write(convertedString);
                    streamWriter.Flush();
                }

                store.Close();
            }
        }

        /// <summary>
        /// Saving the firearm configurations
        /// </summary>
        public void SaveFirearms()
        {
            // Every firearm key is removed first, then each firearm is saved under a key for its
            // current index. After a deletion from a list of three, keys 0 and 1 are rewritten and
            // key 2 is gone. Because loading walks only the settings keys, a file whose key is
            // gone is no longer loaded.
            string[] keysRemove = GetSettingKeys(FirearmContext);
            foreach (string key in keysRemove)
            {
                RemoveSetting(FirearmContext, key);
            }

            foreach (var firearm in FirearmList)
            {
                SaveFirearm(firearm);
            }

            // Settings are saved once, after all keys have been written, rather than once per
            // firearm.
            SaveSettings();
        }

        /// <summary>
        /// Saving the encrypted external setting----Implementation for other plugins to save data.
        /// </summary>
        public void SaveSettings()
        {
            // Skips the write when nothing has changed since the last save or reload.
            if (IsSettingsDirty)
            {
                AppData.Instance.Save();
            }
        }

        /// <summary>
        /// Selecting a firearm and pushes the selection out to the plugins.
        /// </summary>
        /// <param name="firearm">Selected firearm.</param>
        public void SelectFirearm(Firearm firearm)
        {
            // Stored before plugins are notified, so a plugin reading SelectedFirearm during the
            // notification sees the new value.
            SelectedFirearm = firearm;
            PluginHelper.SelectedFirearmChanged(firearm);
        }

        /// <summary>
        /// Setting the context sensitive help information.
        /// </summary>
        /// <param name="help">Help information.</param>
        public void SetContextHelp(string help)
        {
            ContextHelp.Text = help;
        }

        /// <summary>
        /// Setting a value in the settings file.
        /// </summary>
        /// <param name="contextName">Context name.</param>
        /// <param name="key">Settings key.</param>
        /// <param name="value">Settings value.</param>
        public void SetSetting(string contextName, string key, object value)
        {
            AppData.Instance.SetSetting(contextName, key, value);
        }

        /// <summary>
        /// Shuts down the entire application.
        /// </summary>
        public void ShutdownApplication()
        {
            // Firearms, and with them the settings, are saved before the application shuts down,
            // so closing from any path that calls this method keeps the current configurations.
            Logger.LogMessage(Properties.Resources.LogClosed_NT, LogTypes.Success);

            SaveFirearms();

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Updating the gun bullets to match firearm configuration.
        /// </summary>
        public void UpdateBullets()
        {
            // A missing bullet list is created first. The list is then cleared and refilled from
            // AppData's active bullets, so it ends up matching them exactly.
            if (SelectedFirearm != null)
            {
                if (SelectedFirearm.Bullets == null)
                {
                    SelectedFirearm.Bullets = new List<Bullet>();
                }

                SelectedFirearm.Bullets.Clear();
                foreach (var bullet in AppData.Instance.ActiveBulletsReadOnly)
                {
                    SelectedFirearm.Bullets.Add(bullet);
                }
            }
        }

        /// <summary>
        /// Disposes the composition container, which owns the plugin instances it created. The
        /// check skips this when composition never ran.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (container != null)
                {
                    container.Dispose();
                }
            }
        }

        /// <summary>
        /// Decrypting a data stream using the password-based approach.
        /// </summary>
        /// <param name="password">Password used for decryption.</param>
        /// <param name="data">Encrypted data stream.</param>
        /// <returns>Decrypted text.</returns>
        private static string DecryptData(SecureString password, string data)
        {
            // Thin wrapper so callers choose the password while EncryptionHelper does the work; it
            // is shared by the public internal and external variants.
            return EncryptionHelper.Decrypt(password, data);
        }

        /// <summary>
        /// Encrypting a data stream using the password-based approach.
        /// </summary>
        /// <param name="password">Password used for encryption.</param>
        /// <param name="data">Data to be encrypted.</param>
        /// <returns>Encrypted data.</returns>
        private static string EncryptData(SecureString password, string data)
        {
            // Counterpart of the wrapper above; it is also used to produce the stored verification
            // phrase.
            return EncryptionHelper.Encrypt(password, data);
        }

        /// <summary>
        /// For activating the application.
        /// </summary>
        private void ShowActivationDialog()
        {
            // Does the same as ActivateApplication: the main content stays disabled until
            // ActivationPageClosed runs.
            activationPage = new ActivationDialog(this);

            MainUIContent.IsEnabled = false;
            activationPage.Closed += ActivationPageClosed;

            activationPage.Show();
        }

        /// <summary>
        /// Sets the remove reference to the activation page.
        /// </summary>
        private void ActivationPageClosed(object sender, EventArgs e)
        {
            // Dropping the reference stops ApplicationWindowActivated from trying to bring a
            // closed dialog forward.
            activationPage = null;
            MainUIContent.IsEnabled = true;
        }

        /// <summary>
        /// Brings any activation pages to the front.
        /// </summary>
        private void ApplicationWindowActivated(object sender, EventArgs e)
        {
            // When the main window gains focus, an open activation dialog is activated as well, so
            // it is not left hidden behind the main window.
            if (activationPage != null && activationPage.IsVisible)
            {
                activationPage.Activate();
            }
        }

        /// <summary>
        /// This gets called when the program is first viewable to the user.
        /// </summary>
        private void ApplicationWindowLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Retrieving a setting.
        /// </summary>
        /// <param name="key">Settings key.</param>
        /// <returns>Retrieved object.</returns>
        private object GetSetting(string key)
        {
            // This is the application setting lookup.  It is an internal call, but it is important to understand that the context name for this 
            // application is the name specified in the WPF xaml file.
            return AppData.Instance.GetSetting(Name, key);
        }

        /// <summary>
        /// Closing the help window.
        /// </summary>
        private void HelpWindowHelpClosed(object sender, EventArgs e)
        {
            // Undoes the disabling done in HelpApplication.
            MainUIContent.IsEnabled = true;
        }

        /// <summary>
        /// Hides the start screen.
        /// </summary>
        private void HideCompleted(object sender, EventArgs e)
        {
            // Completion handler of the HideStartScreen storyboard. Collapsing the start screen
            // takes it out of layout once the fade has finished.
            StartScreen.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// For loading all the firearm configurations.
        /// </summary>
        private void LoadFirearmConfigurations()
        {
            // We sort the keys before we create the firearms so that we don't worry about putting them in the right order in the list.
            FirearmList.Clear();
            // Keys are sorted so that the load order matches the saved index order. The
            // eight-digit padding makes "Firearm00000002" sort before "Firearm00000010".
            string[] keys = GetSettingKeys(FirearmContext);
            var sortedKeyList = new List<string>(keys);
            sortedKeyList.Sort();

            foreach (string key in sortedKeyList)
            {
                try
                {
                    // The name from the settings is only compared with the name in the file; a
                    // mismatch is logged, and the firearm is still loaded under its file name.
                    string firearmName = (string)GetSetting(FirearmContext, key);
                    var firearm = LoadFirearm(key);

                    if (firearm != null)
                    {
                        if (firearmName != firearm.Name)
                        {
                            Logger.LogMessage(
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    Properties.Resources.LogFirearmMismatch_NT,
                                    firearmName,
                                    firearm.Name),
                                LogTypes.Exception);

                            // We trust the actual file over the setting for the firearm name.
                        }

                        // A firearm older than version 1 gets each missing per-bullet variation
                        // filled in. Muzzle velocity is taken from the first default velocity in
                        // feet per second, and zero range from the bullet's zero range. The new
                        // version number is only in memory until the next save.
                        if (firearm.Version < 1)
                        {
                            // We are working towards converting bullets that are in an older format to the newer format.
                            firearm.Version = 1;
                            foreach (var bullet in firearm.Bullets)
                            {
                                if (bullet.MuzzleVelocityVariation == null)
                                {
                                    bullet.MuzzleVelocityVariation = new Velocity(
                                        VelocityUnit.FeetPerSecond, bullet.DefaultMuzzleVelocities[0].Velocity);
                                }

                                if (bullet.ZeroRangeVariation == null)
                                {
                                    bullet.ZeroRangeVariation = new Distance(bullet.ZeroRange);
                                }

                                if (bullet.AtmosphericsVariation == null)
                                {
                                    bullet.AtmosphericsVariation = new Atmospherics();
                                }
                            }
                        }

                        // Only firearms that deserialized successfully are added, so a failed file
                        // leaves a gap rather than a null entry.
                        FirearmList.Add(firearm);
                    }
                }
                catch (Exception exception)
                {
                    // Failures are caught per key, so one bad entry does not stop the remaining
                    // firearms from loading.
                    Logger.LogMessage(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            Properties.Resources.LogLoadFirearmConfigurations_NT,
                            exception.Message),
                        LogTypes.Error);
                }
            }
        }

        /// <summary>
        /// Handles the result of the dialog for turning encryption on or off.
        /// </summary>
        private void PasswordBoxSierraPasswordBoxButtonClicked(object sender, PasswordEventArgs eventArgs)
        {
            // The box is hidden first and shown again only if verification of the current password
            // fails below.
            passwordBox.Visibility = Visibility.Hidden;

            // Cancelling raises DataChanged and skips the accept branch, so no setting is changed.
            if (eventArgs.DialogPasswordResult == PasswordResult.Close && DataChanged != null)
            {
                DataChanged(this, new EventArgs());
            }

            if (eventArgs.DialogPasswordResult == PasswordResult.Accept)
            {
                // When encryption is being turned on, two read-only secure strings are derived
                // from the new password by appending one character each. The password "abc"
                // becomes "abci" for internal use and "abce" for external use.
                if (passwordBox.UseEncryption)
                {
                    var initialPassword = passwordBox.ChangeToPassword;

                    internalPassword = initialPassword.Copy();

                    externalPassword = initialPassword.Copy();
                    internalPassword.AppendChar('i');
                    externalPassword.AppendChar('e');
                    internalPassword.MakeReadOnly();
                    externalPassword.MakeReadOnly();
                }
                else
                {
                    // When encryption is being turned off, the current password with the internal
                    // suffix is tried on the stored verification phrase. If Decrypt throws, the
                    // box is shown again and nothing is changed.
                    var initialPassword = passwordBox.CurrentPassword;

                    var currentPassword = initialPassword.Copy();

                    currentPassword.AppendChar('i');
                    currentPassword.MakeReadOnly();

                    var passedPhrase = (string)GetSetting(UserEncrypted);
                    try
                    {
                        EncryptionHelper.Decrypt(currentPassword, passedPhrase);
                    }
                    catch (Exception)
                    {
                        passwordBox.Visibility = Visibility.Visible;
                        return;
                    }
                }

                // The flag is stored first, then the known phrase is encrypted with the internal
                // password for later verification. SaveFirearms then rewrites every firearm file
                // using the new mode.
                SetSetting(UseEncryptionSetting, passwordBox.UseEncryption);
                string encryptedString = EncryptionHelper.Encrypt(internalPassword, UserEncrypted);
                SetSetting(UserEncrypted, encryptedString);

                SaveSettings();
                SaveFirearms();
            }

            // Cleared on every path that reaches the end; a failed verification returns earlier
            // and keeps the box.
            passwordBox = null;
        }

        /// <summary>
        /// A plug-in has finished loading.
        /// </summary>
        private void PluginLoadComplete()
        {
            // Whichever of this method and StartAnimationCompleted runs second sees the other flag
            // set and calls PluginLoadFinalize.
            pluginLoadComplete = true;

            if (startScreenAnimationComplete)
            {
                PluginLoadFinalize();
            }
        }

        /// <summary>
        /// Called when the start screen animation is complete and all plugins have loaded.
        /// </summary>
        private void PluginLoadFinalize()
        {
            // The work is queued on the window's dispatcher, so the UI changes below run on the UI
            // thread whichever thread reports completion.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                TitleBarButtons.Children.Clear();
                // The title bar is rebuilt from the plugins' buttons. A button that cannot be
                // added is logged and skipped.
                foreach (FrameworkElement button in PluginHelper.GetButtonControlList())
                {
                    try
                    {
                        TitleBarButtons.Children.Add(button);
                    }
                    catch (Exception exception)
                    {
                        Logger.LogMessage(
                            Properties.Resources.LogAttachButtons_NT + exception.Message,
                            LogTypes.Error);
                    }
                }

                // Fewer than three attached buttons is treated as a broken installation. A topmost
                // message box is shown, pressing its button shuts down the application, and the
                // log file is opened with its default program.
                if (TitleBarButtons.Children.Count < 3)
                {
                    sierraMessageBox = new SierraMessageBox(this)
                    {
                        Message =
                            "Infinity detected a corrupt installation. Please re-install the program and try again.",
                        Title = "Infinity 7 is not installed properly.",
                        ShowCancel = false,
                        Visibility = Visibility.Visible
                    };
                    sierraMessageBox.SierraMessageBoxButtonClicked += ExitApplication;
                    Logger.LogMessage("Program detected corrupt installation.", LogTypes.Fatal);
                    Process.Start(Logger.FileName);

                    sierraMessageBox.Topmost = true;
                }

                // Plugins are told loading has finished before the start screen fades out and the
                // pages are initialized.
                PluginHelper.PlugInsLoaded();

                var hideStartScreen = (Storyboard)FindResource("HideStartScreen");
                hideStartScreen.Completed += HideCompleted;
                BeginStoryboard(hideStartScreen);

                PagesControl.InitializePages();
            }));
        }

        /// <summary>
        /// Exit the application.
        /// </summary>
        private void ExitApplication(object sender, SierraMessageBoxEventArgs e)
        {
            // Shutting down also saves firearms and settings.
            ShutdownApplication();
        }

        /// <summary>
        /// A plug-in has finished loading.
        /// </summary>
        /// <param name="pluginName">Name of plugin.</param>
        private void PluginLoaded(string pluginName)
        {
            // The body runs on the dispatcher. A plugin with the name checked below shuts the
            // application down; otherwise, if the startup control has a LoadedPlugIns list box,
            // each loaded plugin's name is added to it.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (pluginName == "Exit Infinity")
                {
                    Application.Current.Shutdown();
                }

                if (StartScreenControl != null)
                {
                    var listBox = (ListBox)StartScreenControl.FindName("LoadedPlugIns");
                    if (listBox != null)
                    {
                        listBox.Items.Add(pluginName);
                    }
                }
            }));
        }

        /// <summary>
        /// Setting a value in application memory.
        /// </summary>
        /// <param name="key">Settings key.</param>
        /// <param name="value">Settings value.</param>
        private void SetSetting(string key, object value)
        {
            // Uses the window's Name as the context, the same context as the private GetSetting.
            AppData.Instance.SetSetting(Name, key, value);
        }

        /// <summary>
        /// Set encryption question do not allow forgot password.
        /// </summary>
        private void SierraMessageBoxOnSierraMessageBoxButtonClickedConfirm(object sender, SierraMessageBoxEventArgs eventArgs)
        {
            // Confirming the reset turns encryption off, saves it, and continues startup the same
            // way as an unencrypted start. Any other answer shuts down.
            if (eventArgs.Result == SierraMessageBoxResult.Ok)
            {
                sierraMessageBox.Visibility = Visibility.Hidden;
                sierraMessageBox = null;
                IsEnabled = true;

                SetSetting(UseEncryptionSetting, false);
                SaveSettings();

                LoadFirearmConfigurations();
                PluginHelper.LoadPlugIns(this);
            }
            else
            {
                ShutdownApplication();
            }
        }

        /// <summary>
        /// Password reset dialog box.
        /// </summary>
        private void SierraMessageBoxSierraMessageBoxButtonClicked(object sender, SierraMessageBoxEventArgs eventArgs)
        {
            // This is the first reset question; OK leads to a second confirmation box, and any
            // other answer shuts down.
            sierraMessageBox.Visibility = Visibility.Hidden;

            if (eventArgs.Result == SierraMessageBoxResult.Ok)
            {
                sierraMessageBox = new SierraMessageBox(this)
                {
                    Title = Properties.Resources.PasswordAreYouSureTitle,
                    Message = Properties.Resources.PasswordAreYouSureMessage
                };
                sierraMessageBox.SierraMessageBoxButtonClicked += SierraMessageBoxOnSierraMessageBoxButtonClickedConfirm;
                sierraMessageBox.AcceptToolTip = Properties.Resources.PasswordReset;
                sierraMessageBox.CancelToolTip = Properties.Resources.PasswordExit;
                sierraMessageBox.Visibility = Visibility.Visible;
            }
            else
            {
                ShutdownApplication();
            }
        }

        /// <summary>
        /// The Startup animation is complete.
        /// </summary>
        private void StartAnimationCompleted(object sender, EventArgs e)
        {
            // The flag is set before anything else so that a plugin load finishing later can
            // finalize. If encryption is on, the window is disabled and a password prompt is
            // shown, and loading waits for UserPassword. Otherwise firearms and plugins load at
            // once.
            startScreenAnimationComplete = true;

            var useEncrypted = (bool?)GetSetting(UseEncryptionSetting);

            if (useEncrypted ?? false)
            {
                passwordBox = new SierraPasswordBox { UseEncryption = true, PasswordVisibility = Visibility.Visible, NewPasswordVisibility = Visibility.Collapsed, ConfirmPasswordVisibility = Visibility.Collapsed };
                passwordBox.SierraPasswordBoxButtonClicked += UserPassword;
                passwordBox.Visibility = Visibility.Visible;
                passwordBox.Title = Properties.Resources.PasswordEnterCurrent;
                passwordBox.WarningText = Properties.Resources.PasswordEncrypted;
                passwordBox.Topmost = true;
                passwordBox.AcceptToolTip = Properties.Resources.PasswordAccept;
                passwordBox.CancelToolTip = Properties.Resources.PasswordCancel;
                passwordBox.ForgotPasswordText = Properties.Resources.PasswordForgot;
                passwordBox.Activate();

                IsEnabled = false;
            }
            else
            {
                LoadFirearmConfigurations();
                PluginHelper.LoadPlugIns(this);
            }

            if (pluginLoadComplete)
            {
                PluginLoadFinalize();
            }
        }

        /// <summary>
        /// Start the Infinity seven program and dynamically calls the plugins.
        /// </summary>
        private void StartInfinity()
        {
            // Shown before composition, so the startup control becomes visible as soon as it is
            // attached.
            Visibility = Visibility.Visible;

            // Parts are gathered from this assembly and from every assembly in the current working
            // directory.
            string directoryCatalogPath = Directory.GetCurrentDirectory();
            using (var catalog = new AggregateCatalog())
            {
                catalog.Catalogs.Add(new AssemblyCatalog(typeof(MainWindow).Assembly));
                catalog.Catalogs.Add(new DirectoryCatalog(directoryCatalogPath));

                // Create the CompositionContainer with the parts in the catalog

                container = new CompositionContainer(catalog);

                // Fill the imports of this object
                try
                {
                    // Fills Plugins and StartupScreen. A failure is logged as a warning and
                    // startup goes on, leaving StartupScreen possibly null.
                    container.ComposeParts(this);
                }
                catch (Exception exception)
                {
                    Logger.LogMessage(Properties.Resources.LogPluginCompose_NT + exception.Message, LogTypes.Warning);
                }
            }

            // The startup control's Animating storyboard drives StartAnimationCompleted, which is
            // where the password check and loading begin.
            if (StartupScreen != null)
            {
                StartupScreen.InitializePlugin(this);
                StartScreenControl = (UserControl)StartupScreen.StartupControl;

                var animation = StartScreenControl.FindResource("Animating") as Storyboard;
                if (animation != null)
                {
                    animation.Completed += StartAnimationCompleted;
                }

                StartScreen.Children.Clear();
                StartScreen.Children.Add(StartScreenControl);

                StartScreen.Visibility = Visibility.Visible;
            }

            // Both handlers are attached after the start screen is set up, so loading progress can
            // be shown in it.
            PluginHelper.LoadComplete += PluginLoadComplete;
            PluginHelper.PluginLoaded += PluginLoaded;

            Logger.LogMessage(Properties.Resources.LogLoadingStartup_NT, LogTypes.Debug);
        }

        /// <summary>
        /// When the user clicks on the bar at the top they are dragging the window around..
        /// </summary>
        private void TitleDragBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove moves the window by the title bar while the left button is held, because
            // the window draws its own title area.
            DragMove();
        }

        /// <summary>
        /// Handles the password entered at startup.
        /// </summary>
        private void UserPassword(object sender, PasswordEventArgs eventArgs)
        {
            // The box is hidden first. Forgot-password and close each open a reset message box and
            // return. Accept verifies the password and falls through to loading.
            passwordBox.Visibility = Visibility.Hidden;
            if (eventArgs.DialogPasswordResult == PasswordResult.CreateNewPassword)
            {
                sierraMessageBox = new SierraMessageBox(this)
                {
                    Title = Properties.Resources.PasswordResetTitle,
                    Message = Properties.Resources.PasswordResetMessage,
                    Visibility = Visibility.Visible
                };
                sierraMessageBox.SierraMessageBoxButtonClicked += SierraMessageBoxSierraMessageBoxButtonClicked;
                sierraMessageBox.AcceptToolTip = Properties.Resources.PasswordReset;
                sierraMessageBox.CancelToolTip = Properties.Resources.PasswordExit;
                return;
            }

            if (eventArgs.DialogPasswordResult == PasswordResult.Close)
            {
                sierraMessageBox = new SierraMessageBox(this)
                {
                    Title = Properties.Resources.PasswordEncryptedMessageBoxTitle,
                    Message = Properties.Resources.PasswordEncryptedMessageBoxMessage,
                    Visibility = Visibility.Visible
                };
                sierraMessageBox.SierraMessageBoxButtonClicked += SierraMessageBoxSierraMessageBoxButtonClicked;
                sierraMessageBox.AcceptToolTip = Properties.Resources.PasswordReset;
                sierraMessageBox.CancelToolTip = Properties.Resources.PasswordExit;
                return;
            }
            else if (eventArgs.DialogPasswordResult == PasswordResult.Accept)
            {
                // The passwords are derived exactly as when encryption was turned on. The stored
                // phrase must decrypt back to the known constant; a mismatch or an exception shows
                // the box again with an error message.
                var initialPassword = passwordBox.CurrentPassword;
                internalPassword = initialPassword.Copy();

                externalPassword = initialPassword.Copy();
                internalPassword.AppendChar('i');
                externalPassword.AppendChar('e');
                internalPassword.MakeReadOnly();
                externalPassword.MakeReadOnly();

                try
                {
                    string passphrase = (string)GetSetting(UserEncrypted);
                    string decrypted = EncryptionHelper.Decrypt(internalPassword, passphrase);
                    if (decrypted != UserEncrypted)
                    {
                        passwordBox.Visibility = Visibility.Visible;
                        passwordBox.WarningText = Properties.Resources.PasswordError;
                        return;
                    }
                }
                catch (Exception)
                {
                    passwordBox.Visibility = Visibility.Visible;
                    passwordBox.WarningText = Properties.Resources.PasswordError;
                    return;
                }

                // Reached only after the phrase checks out; the box is then released, and startup
                // continues below.
                passwordBox = null;
            }

            // The window is re-enabled, and firearms and plugins load in the same order as an
            // unencrypted start, now that the internal password can decrypt the firearm files.
            IsEnabled = true;
            LoadFirearmConfigurations();
            PluginHelper.LoadPlugIns(this);
        }
    }
}
