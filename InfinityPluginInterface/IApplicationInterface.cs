using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Controls;
using InfinityCommon;
using Xceed.Wpf.Toolkit;

namespace InfinityPluginInterface
{
    /// <summary>
    /// What a plug-in calls on the application.
    /// </summary>
    public interface IApplicationInterface
    {
        /// <summary>
        /// Gets the full version of the application.
        /// </summary>
        string AppFullVersion { get; }

        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        string AppName { get; }

        /// <summary>
        /// Gets the version of the application.
        /// </summary>
        string AppVersion { get; }

        /// <summary>
        /// Gets the colors offered to the user.
        /// </summary>
        ObservableCollection<ColorItem> AvailableColors { get; }

        /// <summary>
        /// Gets the current language.
        /// </summary>
        CultureInfo CurrentLanguage { get; }

        /// <summary>
        /// Gets the firearms.
        /// </summary>
        List<Firearm> FirearmList { get; }

        /// <summary>
        /// Gets a value indicating whether the settings have unsaved changes.
        /// </summary>
        bool IsSettingsDirty { get; }

        /// <summary>
        /// Gets the application's log.
        /// </summary>
        Log Logger { get; }

        /// <summary>
        /// Gets the selected firearm.
        /// </summary>
        Firearm SelectedFirearm { get; }

        /// <summary>
        /// Gets the supported languages.
        /// </summary>
        Collection<CultureInfo> SupportedLanguages { get; }

        /// <summary>
        /// Shows the activation dialog.
        /// </summary>
        void ActivateInfinity();

        /// <summary>
        /// Decrypts data with the user's password.
        /// </summary>
        /// <param name="data">The encrypted data.</param>
        /// <returns>The decrypted data.</returns>
        string DecryptData(string data);

        /// <summary>
        /// Determines whether a page of the given name exists.
        /// </summary>
        /// <param name="pageName">The page name.</param>
        /// <returns><c>true</c> if the page exists.</returns>
        bool DoesPageExist(string pageName);

        /// <summary>
        /// Encrypts data with the user's password.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The encrypted data.</returns>
        string EncryptData(string data);

        /// <summary>
        /// Gets a setting.
        /// </summary>
        /// <param name="contextName">The context name.</param>
        /// <param name="key">The key.</param>
        /// <returns>The setting, or null.</returns>
        object GetSetting(string contextName, string key);

        /// <summary>
        /// Gets the setting keys of a context.
        /// </summary>
        /// <param name="contextName">The context name.</param>
        /// <returns>The keys.</returns>
        string[] GetSettingKeys(string contextName);

        /// <summary>
        /// Shows the help of the current page.
        /// </summary>
        void HelpApplication();

        /// <summary>
        /// Jumps to the named page.
        /// </summary>
        /// <param name="pageName">The page name.</param>
        void JumpToPage(string pageName);

        /// <summary>
        /// Jumps back to the page shown before the last jump.
        /// </summary>
        void JumpToPreviousPage();

        /// <summary>
        /// Loads a firearm.
        /// </summary>
        /// <param name="baseFirearmName">The firearm's file name, without extension.</param>
        /// <returns>The firearm, or null.</returns>
        Firearm LoadFirearm(string baseFirearmName);

        /// <summary>
        /// Reloads the settings.
        /// </summary>
        void LoadSettings();

        /// <summary>
        /// Maximizes the application.
        /// </summary>
        void MaximizeApplication();

        /// <summary>
        /// Minimizes the application.
        /// </summary>
        void MinimizeApplication();

        /// <summary>
        /// Removes a setting.
        /// </summary>
        /// <param name="contextName">The context name.</param>
        /// <param name="key">The key.</param>
        void RemoveSetting(string contextName, string key);

        /// <summary>
        /// Restores the application's window.
        /// </summary>
        void RestoreApplication();

        /// <summary>
        /// Saves a firearm.
        /// </summary>
        /// <param name="firearm">The firearm.</param>
        void SaveFirearm(Firearm firearm);

        /// <summary>
        /// Saves all firearms.
        /// </summary>
        void SaveFirearms();

        /// <summary>
        /// Saves the settings.
        /// </summary>
        void SaveSettings();

        /// <summary>
        /// Selects a firearm.
        /// </summary>
        /// <param name="firearm">The firearm.</param>
        void SelectFirearm(Firearm firearm);

        /// <summary>
        /// Sends a message to the plug-ins named in it.
        /// </summary>
        /// <param name="envelope">The message.</param>
        void SendPluginMessage(PluginMessage envelope);

        /// <summary>
        /// Shows context help.
        /// </summary>
        /// <param name="help">The help text.</param>
        void SetContextHelp(string help);

        /// <summary>
        /// Sets a setting.
        /// </summary>
        /// <param name="contextName">The context name.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        void SetSetting(string contextName, string key, object value);

        /// <summary>
        /// Saves the firearms and shuts the application down.
        /// </summary>
        void ShutdownApplication();

        /// <summary>
        /// Copies the active bullets to the selected firearm.
        /// </summary>
        void UpdateBullets();
    }

    /// <summary>
    /// What the plug-ins shipped with Infinity call on the application.
    /// </summary>
    public interface IInternalApplicationInterface : IApplicationInterface
    {
        /// <summary>
        /// Occurs when the encryption setting was left unchanged.
        /// </summary>
        event EventHandler DataChanged;

        /// <summary>
        /// Gets the loaded plug-ins.
        /// </summary>
        IEnumerable<Lazy<IPlugin, IPlugin2Data>> Plugins { get; }

        /// <summary>
        /// Gets or sets the start screen's control.
        /// </summary>
        UserControl StartScreenControl { get; set; }

        /// <summary>
        /// Gets the start screen.
        /// </summary>
        IStartupScreen StartupScreen { get; }

        /// <summary>
        /// Gets a value indicating whether user data is encrypted.
        /// </summary>
        bool UseEncryption { get; }

        /// <summary>
        /// Shows the activation dialog.
        /// </summary>
        void ActivateApplication();

        /// <summary>
        /// Changes the application's language, if it differs from the current one.
        /// </summary>
        /// <param name="cultureInfo">The language.</param>
        void ChangeApplicationLanguage(CultureInfo cultureInfo);

        /// <summary>
        /// Turns encryption of user data on or off, asking for the password.
        /// </summary>
        /// <param name="useEncryption">Whether to encrypt.</param>
        void ChangeEncryptionSetting(bool useEncryption);

        /// <summary>
        /// Changes the language and tells the pages and plug-ins.
        /// </summary>
        /// <param name="cultureInfo">The language.</param>
        void ChangeLanguage(CultureInfo cultureInfo);

        /// <summary>
        /// Decrypts data with the internal password.
        /// </summary>
        /// <param name="data">The encrypted data.</param>
        /// <returns>The decrypted data.</returns>
        string DecryptDataInternal(string data);

        /// <summary>
        /// Encrypts data with the internal password.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The encrypted data.</returns>
        string EncryptDataInternal(string data);
    }
}
