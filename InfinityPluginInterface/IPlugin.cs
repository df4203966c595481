using System.Collections.ObjectModel;
using InfinityCommon;

namespace InfinityPluginInterface
{
    /// <summary>
    /// The kinds of plug-in, by which the application places their objects.
    /// </summary>
    public enum PluginType
    {
        /// <summary>
        /// The plug-in supplies title-bar buttons.
        /// </summary>
        ControlButton,

        /// <summary>
        /// The plug-in supplies pages.
        /// </summary>
        ControlPage,

        /// <summary>
        /// The plug-in supplies pages (the same as <see cref="ControlPage"/>).
        /// </summary>
        Pages = ControlPage
    }

    /// <summary>
    /// A plug-in, exported to the application through MEF.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// Gets the type of the plug-in.
        /// </summary>
        PluginType PluginType { get; }

        /// <summary>
        /// Gets the name of the plug-in.
        /// </summary>
        string PluginName { get; }

        /// <summary>
        /// Called when all plug-ins are loaded, with the names of all plug-ins.
        /// </summary>
        /// <param name="names">The plug-in names.</param>
        void AllPluginsLoaded(Collection<string> names);

        /// <summary>
        /// Gets the objects (buttons or pages) that the plug-in supplies. Called on the user interface thread.
        /// </summary>
        /// <returns>The plug-in objects.</returns>
        object[] GetPluginObjects();

        /// <summary>
        /// Initializes the plug-in with the application it is loaded into.
        /// </summary>
        /// <param name="applicationInterface">The application interface.</param>
        void InitializePlugin(IApplicationInterface applicationInterface);

        /// <summary>
        /// Called when the application's language has changed.
        /// </summary>
        void LanguageChanged();

        /// <summary>
        /// Receives a message sent to this plug-in.
        /// </summary>
        /// <param name="envelope">The message.</param>
        void ReceivePluginMessage(PluginMessage envelope);

        /// <summary>
        /// Called when the selected firearm has changed.
        /// </summary>
        /// <param name="firearm">The selected firearm.</param>
        void SelectedFirearmChanged(Firearm firearm);
    }

    /// <summary>
    /// A plug-in shipped with Infinity, placed by its tab order.
    /// </summary>
    public interface IInternalPluginInterface : IPlugin
    {
        /// <summary>
        /// Gets the tab order within the user interface; 0 is listed first.
        /// </summary>
        int TabOrder { get; }
    }

    /// <summary>
    /// The MEF metadata exported with a plug-in.
    /// </summary>
    public interface IPlugin2Data
    {
        /// <summary>
        /// Gets the type named in the plug-in's "Type" metadata.
        /// </summary>
        string Type { get; }
    }

    /// <summary>
    /// The start screen shown while the plug-ins load.
    /// </summary>
    public interface IStartupScreen
    {
        /// <summary>
        /// Gets the start screen's UserControl.
        /// </summary>
        object StartupControl { get; }

        /// <summary>
        /// Initializes the start screen with the application it is shown in.
        /// </summary>
        /// <param name="applicationInterface">The application interface.</param>
        void InitializePlugin(IApplicationInterface applicationInterface);
    }
}
