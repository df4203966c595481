namespace InfinitySeven
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Shows the help of the current page over the main window.
    /// </summary>
    public partial class HelpWindow : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HelpWindow"/> class.
        /// </summary>
        public HelpWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Occurs when the help has been closed.
        /// </summary>
        public event EventHandler HelpClosed;

        /// <summary>
        /// Hides the help.
        /// </summary>
        private void CloseHelpClick(object sender, RoutedEventArgs e)
        {
            // Collapses itself before raising HelpClosed, so listeners run with the help already
            // hidden.
            this.Visibility = Visibility.Collapsed;
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null.
            var handler = this.HelpClosed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
