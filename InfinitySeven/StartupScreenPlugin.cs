namespace InfinitySeven
{
    using System.ComponentModel.Composition;
    using InfinityPluginInterface;

    /// <summary>
    /// Supplies the start screen that MainWindow shows while the plug-ins load.
    /// </summary>
    [Export(typeof(IStartupScreen))]
    public class StartupScreenPlugin : IStartupScreen
    {
        /// <summary>
        /// The application.
        /// </summary>
        private IApplicationInterface application;

        /// <summary>
        /// The start screen, made when it is first asked for.
        /// </summary>
        private StartupScreenView control;

        /// <summary>
        /// Gets the start screen's UserControl.
        /// </summary>
        public object StartupControl
        {
            // The screen is made on first read, so its title uses the AppName and AppVersion given
            // to InitializePlugin. Reading this before InitializePlugin throws
            // NullReferenceException.
            get { return this.control ?? (this.control = new StartupScreenView(this.application.AppName + " " + this.application.AppVersion)); }
        }

        /// <summary>
        /// Initializes the start screen with the application it is shown in.
        /// </summary>
        /// <param name="applicationInterface">The application interface.</param>
        public void InitializePlugin(IApplicationInterface applicationInterface)
        {
            // This must be called before StartupControl is read.
            this.application = applicationInterface;
        }
    }
}
