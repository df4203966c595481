namespace InfinitySeven
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using InfinityCommon;
    using InfinityPluginInterface;
    using SierraControls;

    /// <summary>
    /// The plug-in that supplies the title-bar buttons: Activation, Help, Minimize, Maximize, Restore and Close.
    /// </summary>
    [Export(typeof(IPlugin))]
    [ExportMetadata("Type", "ControlButton")]
    public class TitleBarButtons : IPlugin
    {
        /// <summary>
        /// The application.
        /// </summary>
        private IApplicationInterface application;

        /// <summary>
        /// The buttons, made on the user interface thread when they are first asked for.
        /// </summary>
        private SierraButton[] buttons;

        /// <summary>
        /// Gets the type of the plug-in.
        /// </summary>
        public PluginType PluginType
        {
            get { return PluginType.ControlButton; }
        }

        /// <summary>
        /// Gets the name of the plug-in.
        /// </summary>
        public string PluginName
        {
            get { return "Infinity Title Bar Buttons"; }
        }

        /// <summary>
        /// Called when all plug-ins are loaded.
        /// </summary>
        /// <param name="names">The plug-in names.</param>
        public void AllPluginsLoaded(Collection<string> names)
        {
        }

        /// <summary>
        /// Gets the title-bar buttons.
        /// </summary>
        /// <returns>The buttons.</returns>
        public object[] GetPluginObjects()
        {
            // The buttons are made once. Later calls return the same instances, and a WPF element
            // can have only one parent.
            if (this.buttons == null)
            {
                // The order here is the order of the returned array. The click targets are bound
                // from application now, so InitializePlugin must come first or this throws
                // NullReferenceException.
                this.buttons = new[]
                {
                    NewButton("Activation", "A", this.application.ActivateInfinity),
                    NewButton("Help", "?", this.application.HelpApplication),
                    NewButton("MinimizeApplication", "_", this.application.MinimizeApplication),
                    NewButton("MaximizeApplication", "\u25A1", this.application.MaximizeApplication),
                    NewButton("RestoreApplication", "\u2750", this.application.RestoreApplication),
                    NewButton("CloseApplication", "X", this.application.ShutdownApplication)
                };
                // LanguageChanged does nothing while buttons is null, so the first tool tips are
                // set here, after the array exists.
                this.LanguageChanged();
            }

            return this.buttons;
        }

        /// <summary>
        /// Initializes the plug-in.
        /// </summary>
        /// <param name="applicationInterface">The application interface.</param>
        public void InitializePlugin(IApplicationInterface applicationInterface)
        {
            this.application = applicationInterface;
        }

        /// <summary>
        /// Takes the buttons' tool tips from the resources named after them followed by "_ToolTip".
        /// </summary>
        public void LanguageChanged()
        {
            // Before GetPluginObjects nothing exists to update. The tool tips are set when the
            // buttons are made.
            if (this.buttons != null)
            {
                foreach (var button in this.buttons)
                {
                    // The key is the button name plus "_ToolTip", for example "Help_ToolTip". A
                    // missing resource gives null, which leaves the button without a tool tip.
                    button.ToolTip = Properties.Resources.ResourceManager.GetString(button.Name + "_ToolTip");
                }
            }
        }

        /// <summary>
        /// Receives a plug-in message.
        /// </summary>
        /// <param name="envelope">The message.</param>
        public void ReceivePluginMessage(PluginMessage envelope)
        {
        }

        /// <summary>
        /// Called when the selected firearm has changed.
        /// </summary>
        /// <param name="firearm">The firearm.</param>
        public void SelectedFirearmChanged(Firearm firearm)
        {
        }

        /// <summary>
        /// Makes a title-bar button.
        /// </summary>
        /// <param name="name">The button's name.</param>
        /// <param name="content">The button's symbol.</param>
        /// <param name="click">What the button does.</param>
        /// <returns>The button.</returns>
        private static SierraButton NewButton(string name, string content, Action click)
        {
            // Name doubles as the prefix of the tool-tip resource key, so renaming a button needs
            // a matching resource.
            var button = new SierraButton { Name = name, Content = content };
            // The sender and event arguments are dropped, because each action takes no parameters.
            button.Click += (sender, e) => click();
            return button;
        }
    }
}
