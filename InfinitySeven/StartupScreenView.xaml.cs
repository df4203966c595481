namespace InfinitySeven
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    /// <summary>
    /// The start screen: the application's title fades in while the plug-ins load, and the list
    /// LoadedPlugIns shows what has been loaded.
    /// </summary>
    public partial class StartupScreenView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StartupScreenView"/> class.
        /// </summary>
        /// <param name="title">The application's title.</param>
        public StartupScreenView(string title)
        {
            this.InitializeComponent();
            this.ApplicationTitle.Text = title;
            // The storyboard starts on Loaded, so the animation begins when the screen is shown
            // rather than when it is constructed.
            this.Loaded += this.StartAnimation;
        }

        /// <summary>
        /// Begins the "Animating" storyboard once the start screen is shown.
        /// </summary>
        private void StartAnimation(object sender, RoutedEventArgs e)
        {
            // Loaded fires each time the control re-enters the visual tree. Unsubscribing first
            // keeps the animation from restarting.
            this.Loaded -= this.StartAnimation;
            ((Storyboard)this.FindResource("Animating")).Begin(this);
        }
    }
}
