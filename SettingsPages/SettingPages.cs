using InfinityCommon;
using InfinityPluginInterface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SettingsPages
{
    /// <summary>
    /// Plugin providing the settings pages.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(IPlugin))]
    [System.ComponentModel.Composition.ExportMetadata("Type", "Pages")]
    public class SettingPages : IInternalPluginInterface
    {
        /// <summary>
        /// The application interface.
        /// </summary>
        private IApplicationInterface application;

        /// <summary>
        /// The pages provided by this plugin.
        /// </summary>
        private object[] pageList;

        /// <summary>
        /// Gets the Logger to use.
        /// </summary>
        public Log Logger { get; private set; }

        /// <summary>
        /// Gets the type of the plugin.
        /// </summary>
        /// <value>The type of the plugin.</value>
        public PluginType PluginType
        {
            get { return PluginType.Pages; }
        }

        /// <summary>
        /// Gets the name of the plugin.
        /// </summary>
        /// <value>The name of the plugin.</value>
        public string PluginName
        {
            get { return "Infinity Settings Interface"; }
        }

        /// <summary>
        /// Gets the tab order within the user interface.
        /// </summary>
        /// <returns>An interger representing the tab order. 0 is list first.</returns>
        public int TabOrder
        {
            // Plug-ins are placed in ascending tab order, so 800 puts these pages after any
            // plug-in with a lower number.
            get { return 800; }
        }

        /// <summary>
        /// Called when all plugins are loaded, so the plugin can lookup other plugins to communicate with.
        /// </summary>
        /// <param name="names">All plugin names..</param>
        public void AllPluginsLoaded(Collection<string> names)
        {
        }

        /// <summary>
        /// Gets the plugin objects.
        /// </summary>
        /// <returns>The pages provided by this plugin.</returns>
        /// <exception cref="InfinityPluginInterface.SierraPluginException">The pages could not be created.</exception>
        public object[] GetPluginObjects()
        {
            // The pages are built only once. Every later call returns the same array.
            if (pageList == null)
            {
                var pages = new List<object>();
                // A page that fails to construct is logged and left out. The call then returns an
                // empty array rather than throwing.
                try
                {
                    var page = new SettingsPage(this.application, "Settings");
                    pages.Add(page);
                }
                catch (Exception ex)
                {
                    // Logger is set by InitializePlugin. If that was never called, Logger is null
                    // here.
                    Logger.LogMessage("Exception loading Settings Page : " + ex.Message, LogTypes.Error);
                }

                pageList = pages.ToArray();
            }

            if (pageList == null)
            {
                this.Logger.LogMessage("Internal error loading Infinity's User Interface.", LogTypes.Fatal);
                throw new SierraPluginException("Internal error getting Infinity's User Interface.");
            }

            return pageList;
        }

        /// <summary>
        /// Initializes the plugin.
        /// </summary>
        /// <param name="applicationInterface">The application interface.</param>
        /// <exception cref="System.ArgumentNullException">applicationInterface is null.</exception>
        public void InitializePlugin(IApplicationInterface applicationInterface)
        {
            // The argument is checked before anything is stored, so a failed call leaves
            // application and Logger unset.
            if (applicationInterface == null)
            {
                throw new ArgumentNullException("applicationInterface");
            }

            this.application = applicationInterface;
            // Logger is taken from the application, so it exists only after this call.
            this.Logger = this.application.Logger;
            this.Logger.LogMessage("Initializing " + this.PluginName + "Plug in.", LogTypes.Constructors);
        }

        /// <summary>
        /// Called when the Application Language is changed in the User Interface.
        /// </summary>
        public void LanguageChanged()
        {
            // pageList is null until GetPluginObjects has run. Calling this earlier throws
            // NullReferenceException.
            foreach (var page in this.pageList)
            {
                // Each non-null entry is cast to PluginPage. An entry of any other type throws
                // InvalidCastException.
                if (page != null)
                {
                    ((PluginPage)page).ChangeLanguage(null);
                }
            }
        }

        /// <summary>
        /// Receives the plugin messages.
        /// </summary>
        /// <param name="envelope">The envelope.</param>
        public void ReceivePluginMessage(PluginMessage envelope)
        {
        }

        /// <summary>
        /// Selected the firearm changed.
        /// </summary>
        /// <param name="firearm">The firearm.</param>
        public void SelectedFirearmChanged(Firearm firearm)
        {
            // A firearm change that arrives before the pages are built is ignored. The pages are
            // not told about it later.
            if (this.pageList != null)
            {
                foreach (var page in this.pageList)
                {
                    if (page != null)
                    {
                        ((PluginPage)page).SelectedFirearmChanged(firearm);
                    }
                }
            }
        }
    }
}
