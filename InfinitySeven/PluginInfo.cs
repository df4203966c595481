namespace InfinitySeven
{
    using InfinityPluginInterface;

    /// <summary>
    /// A loaded plug-in with its type and tab order.
    /// </summary>
    internal class PluginInfo
    {
        /// <summary>
        /// Gets or sets the plug-in.
        /// </summary>
        public IPlugin Plugin { get; set; }

        /// <summary>
        /// Gets or sets the type of the plug-in.
        /// </summary>
        public PluginType PluginType { get; set; }

        /// <summary>
        /// Gets or sets the tab order; plug-ins are placed in ascending order.
        /// </summary>
        public int TabOrder { get; set; }
    }
}
