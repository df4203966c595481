namespace InfinitySeven
{
    using System;
    using System.ComponentModel;
    using System.Security;
    using System.Windows;

    /// <summary>
    /// The answers of a <see cref="SierraPasswordBox"/>.
    /// </summary>
    public enum PasswordResult
    {
        /// <summary>
        /// The password was entered and accepted.
        /// </summary>
        Accept,

        /// <summary>
        /// The dialog was cancelled or closed.
        /// </summary>
        Close,

        /// <summary>
        /// The user forgot the password and asks for a new one.
        /// </summary>
        CreateNewPassword
    }

    /// <summary>
    /// The answer given in a <see cref="SierraPasswordBox"/>.
    /// </summary>
    public class PasswordEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordEventArgs"/> class.
        /// </summary>
        /// <param name="result">The answer.</param>
        public PasswordEventArgs(PasswordResult result)
        {
            this.DialogPasswordResult = result;
        }

        /// <summary>
        /// Gets the answer.
        /// </summary>
        public PasswordResult DialogPasswordResult { get; private set; }
    }

    /// <summary>
    /// Asks for the current password, or for a new one and its confirmation; shown by setting its Visibility.
    /// </summary>
    public partial class SierraPasswordBox : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SierraPasswordBox"/> class.
        /// </summary>
        public SierraPasswordBox()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Occurs when the dialog is answered.
        /// </summary>
        public event EventHandler<PasswordEventArgs> SierraPasswordBoxButtonClicked;

        /// <summary>
        /// Gets or sets the tool tip of the accept button.
        /// </summary>
        public string AcceptToolTip
        {
            get { return this.AcceptButton.ToolTip as string; }
            set { this.AcceptButton.ToolTip = value; }
        }

        /// <summary>
        /// Gets or sets the tool tip of the cancel button.
        /// </summary>
        public string CancelToolTip
        {
            get { return this.CancelButton.ToolTip as string; }
            set { this.CancelButton.ToolTip = value; }
        }

        /// <summary>
        /// Gets the new password.
        /// </summary>
        public SecureString ChangeToPassword
        {
            get { return this.NewPasswordInput.SecurePassword; }
        }

        /// <summary>
        /// Gets or sets the visibility of the confirmation of the new password.
        /// </summary>
        public Visibility ConfirmPasswordVisibility
        {
            get { return this.ConfirmPasswordPanel.Visibility; }
            set { this.ConfirmPasswordPanel.Visibility = value; }
        }

        /// <summary>
        /// Gets the current password.
        /// </summary>
        public SecureString CurrentPassword
        {
            get { return this.PasswordInput.SecurePassword; }
        }

        /// <summary>
        /// Gets or sets the text of the forgotten-password link; an empty text hides the link.
        /// </summary>
        public string ForgotPasswordText
        {
            get
            {
                return this.ForgotPasswordLink.Text;
            }

            set
            {
                this.ForgotPasswordLink.Text = value;
                // The whole ForgotPassword element is collapsed for null or empty text, not just
                // the link text.
                this.ForgotPassword.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the new password.
        /// </summary>
        public Visibility NewPasswordVisibility
        {
            get { return this.NewPasswordPanel.Visibility; }
            set { this.NewPasswordPanel.Visibility = value; }
        }

        /// <summary>
        /// Gets or sets the visibility of the current password.
        /// </summary>
        public Visibility PasswordVisibility
        {
            get { return this.PasswordPanel.Visibility; }
            set { this.PasswordPanel.Visibility = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog turns encryption on (true) or off.
        /// </summary>
        public bool UseEncryption { get; set; }

        /// <summary>
        /// Gets or sets the warning shown above the passwords.
        /// </summary>
        public string WarningText
        {
            get { return this.Warning.Text; }
            set { this.Warning.Text = value; }
        }

        /// <summary>
        /// Closing the shown dialog answers Close; the window is kept for its owner to show again.
        /// A hidden dialog closing with the application answers nothing.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Handlers of Closing run before the dialog decides whether to stay open.
            base.OnClosing(e);
            if (this.IsVisible)
            {
                // Keeping the window means a later Show works and the password fields stay
                // readable by whoever handles the answer.
                e.Cancel = true;
                this.Answer(PasswordResult.Close);
            }
        }

        /// <summary>
        /// The accept button was clicked: a new password must match its confirmation.
        /// </summary>
        private void AcceptClick(object sender, RoutedEventArgs e)
        {
            // The comparison is made only while the new-password panel is visible. A dialog that
            // asks only for the current password accepts straight away.
            if (this.NewPasswordPanel.Visibility == Visibility.Visible
                && this.NewPasswordInput.Password != this.ConfirmPasswordInput.Password)
            {
                // This replaces any warning the caller set. No answer is raised, so the dialog
                // stays open for another try.
                this.WarningText = "The new password and its confirmation differ. Please enter them again.";
                return;
            }

            // Accept is reached only when there is no new password to compare, or both fields
            // match.
            this.Answer(PasswordResult.Accept);
        }

        /// <summary>
        /// Raises <see cref="SierraPasswordBoxButtonClicked"/>.
        /// </summary>
        /// <param name="result">The answer.</param>
        private void Answer(PasswordResult result)
        {
            // Copying the handler first means a handler removed between the check and the call
            // cannot leave a null to invoke.
            var handler = this.SierraPasswordBoxButtonClicked;
            if (handler != null)
            {
                handler(this, new PasswordEventArgs(result));
            }
        }

        /// <summary>
        /// The cancel button was clicked.
        /// </summary>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.Answer(PasswordResult.Close);
        }

        /// <summary>
        /// The forgotten-password link was clicked.
        /// </summary>
        private void ForgotPasswordClick(object sender, RoutedEventArgs e)
        {
            // This answers with CreateNewPassword without looking at the password fields.
            this.Answer(PasswordResult.CreateNewPassword);
        }
    }
}
