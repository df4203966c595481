using InfinityCommon;
using InfinityPluginInterface;
using SettingsPages.Properties;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;



namespace SettingsPages
{
    /// <summary>
    /// Class SettingsPage implements the settings user interface
    /// for the plug-in.
    /// </summary>
    public partial class SettingsPage : PluginPage
    {

        /// <summary>
        /// Internal Application object.
        /// </summary>
        private readonly IInternalApplicationInterface internalApplication;

        /// <summary>
        /// Dependency property for Maximum Log Size.
        /// </summary>
        public static readonly DependencyProperty MaximumLogSizeProperty = DependencyProperty.Register("MaximumLogSize", typeof(int), typeof(SettingsPage), new PropertyMetadata(Log.MinLogSize, LogSizeChanged), ValidateLogSize);

        /// <summary>
        /// The dirty flag.
        /// </summary>
        private bool dirty;

        /// <summary>
        /// The help user control.
        /// </summary>
        private UserControl help;

        /// <summary>
        /// The log levels.
        /// </summary>
        private Collection<LogLevel> logLevels;

        /// <summary>
        /// The validation maximum log size error.
        /// </summary>
        private bool validationMaxLogSizeError;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsPage" /> class.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="name">The name.</param>
        public SettingsPage(IApplicationInterface application, string name)
            : base(application, name)
        {
            // The cast gives null when the application does not implement
            // IInternalApplicationInterface, and DataChanged is subscribed only when it does.
            this.internalApplication = application as IInternalApplicationInterface;
            if (this.internalApplication != null)
            {
                this.internalApplication.DataChanged += this.SettingsChanged;
            }

            // InitializeControlData reads and sets the named controls, which exist only after
            // InitializeComponent, so this order is required.
            this.InitializeComponent();
            this.InitializeControlData();
            this.SetContextHelp("SettingsContextHelp1");
            this.Dirty = false;
        }

        /// <summary>
        /// Gets the units.
        /// </summary>
        /// <value>The units.</value>
        public static Collection<string> Units
        {
            get
            {
                // A new collection is built on each read, so re-reading after a language change
                // picks up the translated strings. The order fixes the indexes that
                // AcceptChangeClick and InitializeControlData use: 0 is English and 1 is Metric.
                return new Collection<string> { Properties.Resources.UnitsEnglish, Properties.Resources.UnitsMetric };
            }
        }

        /// <summary>
        /// Gets the all log levels.
        /// </summary>
        /// <value>All log levels.</value>
        public Collection<LogLevel> AllLogLevels
        {
            // The list is built once, on the first read, and then reused.
            get { return this.logLevels ?? (this.logLevels = new Collection<LogLevel> { InfinityCommon.LogLevel.None, InfinityCommon.LogLevel.SystemMessage, InfinityCommon.LogLevel.Exception, InfinityCommon.LogLevel.Critical, InfinityCommon.LogLevel.Unexpected, InfinityCommon.LogLevel.WarningEvent, InfinityCommon.LogLevel.Information, InfinityCommon.LogLevel.Message, InfinityCommon.LogLevel.AllMessages }); }
        }

        /// <summary>
        /// Gets the maximum log size property.
        /// </summary>
        [System.ComponentModel.Category("Common")]
        public int MaximumLogSize
        {
            get { return (int)this.GetValue(MaximumLogSizeProperty); }
            // SetValue throws when ValidateLogSize rejects the value, and Dirty is then not set.
            // Values that bypass this wrapper, such as binding updates, are marked dirty by
            // LogSizeChanged instead.
            set { this.SetValue(MaximumLogSizeProperty, value); this.Dirty = true; }
        }

        /// <summary>
        /// Gets the supported languages.
        /// </summary>
        /// <value>The supported languages.</value>
        public Collection<CultureInfo> SupportedLanguages
        {
            get
            {
                if (this.ApplicationObject != null)
                {
                    return this.ApplicationObject.SupportedLanguages;
                }

                // Without an application object the list still has one entry, so the
                // SupportedLanguages[0] fallback in InitializeControlData always finds an item.
                return new Collection<CultureInfo> { new CultureInfo(string.Empty) };
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="Dirty"/> is dirty.
        /// </summary>
        /// <value><c>true</c> if dirty; otherwise, <c>false</c>.</value>
        private bool Dirty
        {
            get
            {
                return this.dirty;
            }

            set
            {
                this.dirty = value;
                // The buttons are null until InitializeComponent has run. Before that, only the
                // field changes.
                if (this.SettingsAcceptChange != null && this.SettingsCancelChange != null)
                {
                    // Accept needs pending changes and a log size that passed validation, while
                    // Cancel needs only pending changes. ValidationError also switches the context
                    // help to the error text.
                    bool enableAccept = this.Dirty && !this.ValidationError();
                    this.SettingsAcceptChange.IsEnabled = enableAccept;
                    this.SettingsCancelChange.IsEnabled = this.dirty;
                }
            }
        }

        /// <summary>
        /// Changes the language of the XAML controls.
        /// </summary>
        /// <param name="resourceManager">The resource manager.</param>
        public override void ChangeLanguage(System.Resources.ResourceManager resourceManager)
        {
            // A null manager falls back to this assembly's resources.
            System.Resources.ResourceManager resourceSettingsPages = resourceManager ?? Properties.Resources.ResourceManager;
            base.ChangeLanguage(resourceSettingsPages);
            // Refreshing the ItemsSource binding swaps in a new, translated Units collection,
            // which can drop the selection, so the index is kept and restored.
            var index = this.UnitsComboBox1.SelectedIndex;

            var bindingExpression = BindingOperations.GetBindingExpressionBase(this.UnitsComboBox1, ItemsControl.ItemsSourceProperty);
            if (bindingExpression != null)
            {
                bindingExpression.UpdateTarget();
            }

            this.UnitsComboBox1.SelectedIndex = index;
            this.SetContextHelp("SettingsHelpPage1");
        }

        /// <summary>
        /// Provides the help topic.
        /// </summary>
        /// <returns>
        /// Returns the help <see cref="System.Windows.Controls.UserControl" />.
        /// </returns>
        public override UserControl HelpContent()
        {
            // The help control is created on the first request and reused afterwards.
            return this.help ?? (this.help = new SettingsPageHelp());
        }

        /// <summary>
        /// Sets the context help depending on the resource name passed in.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        public void SetContextHelp(string resourceName)
        {
            if (SettingsPages.Properties.Resources.ResourceManager != null)
            {
                // GetString gives null for a name that has no resource, and ContextHelp then
                // receives null.
                base.ContextHelp = SettingsPages.Properties.Resources.ResourceManager.GetString(resourceName);
            }
        }

        /// <summary>
        /// Handler for settings changed events.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        public void SettingsChanged(object sender, EventArgs e)
        {
            // Marking the page dirty enables Accept and Cancel for a change made outside the page.
            var enable = this.internalApplication.UseEncryption;
            this.UseEncryptionCheckBox.IsChecked = enable;
            this.Dirty = true;
        }

        /// <summary>
        /// Logs the size changed.
        /// </summary>
        /// <param name="d">The dependency object, the SettingsPage whose value changed.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void LogSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback fires on every change of the value, including binding updates that skip
            // the CLR setter.
            var settings = (SettingsPage)d;
            settings.Dirty = true;
        }

        /// <summary>
        /// Validates the log size.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if valid, <c>false</c> if invalid.</returns>
        private static bool ValidateLogSize(object value)
        {
            // This runs for every value given to the property, including the default. SetValue
            // throws for values below Log.MinLogSize.
            return (int)value >= Log.MinLogSize;
        }

        /// <summary>
        /// Accept changed clicked event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The RoutedEventArgs instance containing the event data.</param>
        private void AcceptChangeClick(object sender, RoutedEventArgs e)
        {
            var selectedItem = this.LanguagesComboBox.SelectedItem as CultureInfo;
            // With no language selected, the application language stays as it is.
            if (selectedItem != null)
            {
                this.internalApplication.ChangeApplicationLanguage(selectedItem);
            }

            // IsChecked is nullable, so an indeterminate box counts as false.
            this.internalApplication.ChangeEncryptionSetting(this.UseEncryptionCheckBox.IsChecked == true);

            // The unboxing cast requires a selected log level.
            AppData.Instance.SetSetting(Constants.AppSettingsContext, Log.LogLevelKey, (LogLevel)this.LogLevelComboBox.SelectedItem);
            // Setting MaximumLogSize marks the page dirty again, which is why Dirty is cleared
            // only after the save.
            var logSize = Math.Max(Log.MinLogSize, this.MaximumLogSize);
            MaximumLogSize = logSize;
            AppData.Instance.SetSetting(Constants.AppSettingsContext, "MaximumLogSize", logSize);
            // Any index other than 1, including -1 for no selection, is stored as English.
            var unit = this.UnitsComboBox1.SelectedIndex == 1 ? UnitType.Metric : UnitType.English;
            AppData.Instance.SetSetting(Constants.AppSettingsContext, "Units", unit);

            SaveSettings();
            // If SaveSettings throws, this line is not reached and the buttons stay enabled.
            this.Dirty = false;
        }

        /// <summary>
        /// Cancel change clicked event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The RoutedEventArgs instance containing the event data.</param>
        private void CancelChangeClick(object sender, RoutedEventArgs e)
        {
            // Reloading sets the controls, and their change handlers mark the page dirty, so Dirty
            // is cleared at the end.
            this.InitializeControlData();
            // This forces the text box to show the property value even when the reload left that
            // value unchanged, for example after typed text failed validation. Setting the text
            // can raise TextChanged, which revalidates the value and sets Dirty.
            var bindingExpression = BindingOperations.GetBindingExpression(this.LogSizeTextBox, TextBox.TextProperty);
            if (bindingExpression != null)
            {
                bindingExpression.UpdateTarget();
            }

            this.Dirty = false;
            this.SetContextHelp("SettingsContextHelp1");
        }

        /// <summary>
        /// Handles the Click event of the Updates control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CheckForUpdates(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Initializes the control data.
        /// </summary>
        private void InitializeControlData()
        {
            var enable = this.internalApplication.UseEncryption;
            this.UseEncryptionCheckBox.IsChecked = enable;
            // An empty name falls back to the first supported language. Items are matched by name
            // rather than by reference. If no item matches, the selection is left unchanged.
            var language = this.ApplicationObject.CurrentLanguage.ToString();
            if (string.IsNullOrEmpty(language))
            {
                language = this.SupportedLanguages[0].ToString();
            }

            foreach (CultureInfo item in this.LanguagesComboBox.Items)
            {
                if (item.ToString() == language)
                {
                    this.LanguagesComboBox.SelectedItem = item;
                    break;
                }
            }

            // A missing setting gives null and leaves the control as it is.
            var logLevel = (LogLevel?)AppData.Instance.GetAppSetting(Log.LogLevelKey);
            var size = (int?)AppData.Instance.GetAppSetting("MaximumLogSize");
            if (logLevel != null)
            {
                this.LogLevelComboBox.SelectedItem = logLevel.Value;
            }

            if (size != null)
            {
                // Stored sizes below the minimum are raised to Log.MinLogSize, since
                // ValidateLogSize would otherwise make SetValue throw.
                this.MaximumLogSize = size.Value > Log.MinLogSize ? size.Value : Log.MinLogSize;
            }

            // A missing units setting defaults to English. The index follows the order of Units.
            var unitsType = ((UnitType?)AppData.Instance.GetAppSetting("Units")) ?? UnitType.English;
            this.UnitsComboBox1.SelectedIndex = unitsType == UnitType.Metric ? 1 : 0;

            // Setting the controls above fires handlers that set Dirty, so it is cleared last.
            this.Dirty = false;
            this.SetContextHelp("SettingsContextHelp1");
        }

        /// <summary>
        /// Languages ComboBox selection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void LanguagesComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Dirty = true;
        }

        /// <summary>
        /// Log size textbox text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.TextChangedEventArgs" /> instance containing the event data.</param>
        private void LogSizeTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var source = (TextBox)sender;
            var bindingExpression = BindingOperations.GetBindingExpression(source, TextBox.TextProperty);
            if (bindingExpression != null)
            {
                // The text is pushed into MaximumLogSize on every change so that validation runs
                // at once. The flag must be set before Dirty, because the Dirty setter reads it
                // through ValidationError.
                bindingExpression.UpdateSource();
                this.validationMaxLogSizeError = bindingExpression.HasError;
                this.SetContextHelp(bindingExpression.HasError ? "LogMaxSizeError" : "SettingsContextHelp1");
                this.Dirty = true;
            }
        }

        /// <summary>
        /// Open log file clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The RoutedEventArgs instance containing the event data.</param>
        private void OpenLogFileClicked(object sender, RoutedEventArgs e)
        {
            this.Logger.LogMessage("Opening Log file from UI", LogTypes.UI);
            // Process.Start with a file path opens the file in the program associated with its
            // extension.
            System.Diagnostics.Process.Start(this.Logger.FileName);
        }

        /// <summary>
        /// Previous page button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The RoutedEventArgs instance containing the event data.</param>
        private void PreviousPageClicked(object sender, RoutedEventArgs e)
        {
            this.internalApplication.JumpToPreviousPage();
        }

        /// <summary>
        /// Uses the encryption check box click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The RoutedEventArgs instance containing the event data.</param>
        private void UseEncryptionCheckBoxClick(object sender, RoutedEventArgs e)
        {
            this.Dirty = true;
        }

        /// <summary>
        /// Validations errors exist.
        /// </summary>
        /// <returns>Return true if there are validation errors, else false.</returns>
        private bool ValidationError()
        {
            if (this.validationMaxLogSizeError)
            {
                this.SetContextHelp("LogMaxSizeError");
            }

            return this.validationMaxLogSizeError;
        }
    }
}
