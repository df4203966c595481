namespace InfinitySeven
{
    using System;
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// The answers of a <see cref="SierraMessageBox"/>.
    /// </summary>
    public enum SierraMessageBoxResult
    {
        /// <summary>
        /// The message was accepted.
        /// </summary>
        Ok,

        /// <summary>
        /// The question was answered yes (the same answer as <see cref="Ok"/>).
        /// </summary>
        Yes = Ok,

        /// <summary>
        /// The message was cancelled or closed.
        /// </summary>
        Cancel
    }

    /// <summary>
    /// The answer given in a <see cref="SierraMessageBox"/>.
    /// </summary>
    public class SierraMessageBoxEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SierraMessageBoxEventArgs"/> class.
        /// </summary>
        /// <param name="result">The answer.</param>
        public SierraMessageBoxEventArgs(SierraMessageBoxResult result)
        {
            this.Result = result;
        }

        /// <summary>
        /// Gets the answer.
        /// </summary>
        public SierraMessageBoxResult Result { get; private set; }
    }

    /// <summary>
    /// A message with an accept and a cancel button, shown by setting its Visibility.
    /// </summary>
    public partial class SierraMessageBox : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SierraMessageBox"/> class.
        /// </summary>
        /// <param name="owner">The window that owns the message, or null.</param>
        public SierraMessageBox(Window owner)
        {
            this.InitializeComponent();
            // Set after InitializeComponent. A null owner leaves the message unowned.
            this.Owner = owner;
        }

        /// <summary>
        /// Occurs when the message is answered.
        /// </summary>
        public event EventHandler<SierraMessageBoxEventArgs> SierraMessageBoxButtonClicked;

        /// <summary>
        /// Gets or sets the tool tip of the accept button.
        /// </summary>
        public string AcceptToolTip
        {
            // The tool tip is read back only when it is a string. A tool tip set to an element
            // reads as null.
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
        /// Gets or sets the message.
        /// </summary>
        public string Message
        {
            get { return this.MessageText.Text; }
            set { this.MessageText.Text = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the cancel button is shown.
        /// </summary>
        public bool ShowCancel
        {
            get { return this.CancelButton.Visibility == Visibility.Visible; }
            // Collapsed rather than Hidden, so the hidden button takes no layout space.
            set { this.CancelButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Closing the shown message cancels it; the window is kept for its owner to hide.
        /// A hidden message closing with the application answers nothing.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base call raises Closing first, so handlers run before the visibility check
            // below.
            base.OnClosing(e);
            if (this.IsVisible)
            {
                // Cancelling keeps the window object alive: a WPF window cannot be shown again
                // once it has really closed.
                e.Cancel = true;
                // Closing answers Cancel, the same as the cancel button, so handlers need no
                // separate close path.
                this.Answer(SierraMessageBoxResult.Cancel);
            }
        }

        /// <summary>
        /// The accept button was clicked.
        /// </summary>
        private void AcceptClick(object sender, RoutedEventArgs e)
        {
            this.Answer(SierraMessageBoxResult.Ok);
        }

        /// <summary>
        /// Raises <see cref="SierraMessageBoxButtonClicked"/>.
        /// </summary>
        /// <param name="result">The answer.</param>
        private void Answer(SierraMessageBoxResult result)
        {
            // Copying the handler first means a handler removed between the check and the call
            // cannot leave a null to invoke.
            var handler = this.SierraMessageBoxButtonClicked;
            if (handler != null)
            {
                handler(this, new SierraMessageBoxEventArgs(result));
            }
        }

        /// <summary>
        /// The cancel button was clicked.
        /// </summary>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.Answer(SierraMessageBoxResult.Cancel);
        }
    }
}
