namespace InfinitySeven
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using InfinityPluginInterface;

    /// <summary>
    /// Takes the user's name, email address, serial number and activation code and keeps them in the
    /// application's settings. It checks no licence.
    /// </summary>
    public partial class ActivationDialog : Window
    {
        /// <summary>
        /// Context name of the activation settings.
        /// </summary>
        private const string ActivationContext = "Activation";

        /// <summary>
        /// The application.
        /// </summary>
        private readonly IApplicationInterface application;

        /// <summary>
        /// The entries, each kept under its name.
        /// </summary>
        private readonly TextBox[] entries;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationDialog"/> class.
        /// </summary>
        /// <param name="application">The application.</param>
        public ActivationDialog(IApplicationInterface application)
        {
            this.application = application;
            this.InitializeComponent();
            this.Title = Properties.Resources.ActivationPage;
            // Both placeholders in the format take the application's name.
            this.ActivationExplaination.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ActivationExplaination_Text, application.AppName, application.AppName);
            this.ActivationUserFirstName.Content = Properties.Resources.ActivationUserFirstName_Content;
            this.ActivationUserLastName.Content = Properties.Resources.ActivationUserLastName_Content;
            this.ActivationUserEmail.Content = Properties.Resources.ActivationUserEmail_Content;
            this.ActivationUserSerial.Content = Properties.Resources.ActivationUserSerial_Content;
            this.ActivationCode.Content = Properties.Resources.ActivationCode_Content;
            this.OkayActivation.ToolTip = Properties.Resources.OkayActivation_ToolTip;
            this.CancelActivation.ToolTip = Properties.Resources.Cancel_ToolTip;

            // Each value is kept under its TextBox's Name, so renaming a box leaves its stored
            // value behind.
            this.entries = new[] { this.FirstName, this.LastName, this.Email, this.SerialNumber, this.Code };
            foreach (var entry in this.entries)
            {
                // A missing or non-string setting becomes null, which leaves the box empty.
                entry.Text = application.GetSetting(ActivationContext, entry.Name) as string;
            }
        }

        /// <summary>
        /// Keeps the entries once the email address is valid.
        /// </summary>
        private void AcceptClick(object sender, RoutedEventArgs e)
        {
            var rule = new RegexValidationRule { Pattern = @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$", ErrorMessage = "InvalidEmailAddress" };
            var result = rule.Validate(this.Email.Text, CultureInfo.CurrentCulture);
            if (!result.IsValid)
            {
                // Nothing is stored while the address fails, and the dialog stays open.
                this.ErrorText.Text = result.ErrorContent as string;
                return;
            }

            // Only the email address is checked. All five entries are written before a single
            // save.
            foreach (var entry in this.entries)
            {
                this.application.SetSetting(ActivationContext, entry.Name, entry.Text);
            }

            this.application.SaveSettings();
            this.Close();
        }

        /// <summary>
        /// Closes the dialog without keeping the entries.
        /// </summary>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            // Closing here stores none of the edits.
            this.Close();
        }
    }
}
