using System.Collections.ObjectModel;
using InfinityCommon;

namespace InfinityPluginInterface
{
    /// <summary>
    /// A message sent from one plug-in to others.
    /// </summary>
    public class PluginMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PluginMessage"/> class.
        /// </summary>
        public PluginMessage()
        {
            // Destinations starts empty, so a sender can add names at once. The private setter
            // means the same collection instance is kept for the message's whole life.
            this.Destinations = new Collection<string>();
        }

        /// <summary>
        /// Gets or sets the content the message carries.
        /// </summary>
        public object Content { get; set; }

        /// <summary>
        /// Gets the names of the plug-ins the message is for.
        /// </summary>
        public Collection<string> Destinations { get; private set; }
    }

    /// <summary>
    /// An error raised by a plug-in.
    /// </summary>
    public class SierraPluginException : SierraException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SierraPluginException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public SierraPluginException(string message) : base(message)
        {
        }
    }
}
