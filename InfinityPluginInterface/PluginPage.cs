using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using InfinityCommon;

namespace InfinityPluginInterface
{
    /// <summary>
    /// A page shown in the application's page slider.
    /// </summary>
    public class PluginPage : UserControl
    {
        /// <summary>
        /// The context help text.
        /// </summary>
        private string contextHelp;

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginPage"/> class.
        /// </summary>
        public PluginPage()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginPage"/> class.
        /// </summary>
        /// <param name="application">The application the page is shown in.</param>
        /// <param name="name">The name of the page.</param>
        public PluginPage(IApplicationInterface application, string name)
        {
            // The page name is also the prefix of its title resource: a page named "Load" takes
            // its title from "LoadPageTitle".
            this.ApplicationObject = application;
            this.Name = name;
        }

        /// <summary>
        /// Gets the application the page is shown in.
        /// </summary>
        public IApplicationInterface ApplicationObject { get; private set; }

        /// <summary>
        /// Gets or sets the context help, which the application shows.
        /// </summary>
        public string ContextHelp
        {
            get
            {
                return this.contextHelp;
            }

            set
            {
                // The text is kept even without an application. It is only forwarded when one is
                // present, so a page built with the parameterless constructor keeps its help but
                // shows none.
                this.contextHelp = value;
                if (this.ApplicationObject != null)
                {
                    this.ApplicationObject.SetContextHelp(value);
                }
            }
        }

        /// <summary>
        /// Gets the application's log.
        /// </summary>
        public Log Logger
        {
            // Yields null instead of throwing when the page has no application, so callers must
            // check the result.
            get { return this.ApplicationObject == null ? null : this.ApplicationObject.Logger; }
        }

        /// <summary>
        /// Gets or sets the title of the page.
        /// </summary>
        public string PageTitle { get; set; }

        /// <summary>
        /// Gets the title shown above the page.
        /// </summary>
        public string PageTitleDisplay
        {
            get { return this.PageTitle; }
        }

        /// <summary>
        /// Takes the page's title and texts from the given resources: the title from the resource named
        /// after the page followed by "PageTitle", and the Text, Content or ToolTip of each named element
        /// from the resources named after it followed by "_Text", "_Content" or "_ToolTip".
        /// </summary>
        /// <param name="resourceManager">The resources; null leaves the page as it is.</param>
        public virtual void ChangeLanguage(ResourceManager resourceManager)
        {
            if (resourceManager == null)
            {
                return;
            }

            // GetString returns null for a missing name, so the current title stays when the
            // resource has no entry.
            this.PageTitle = resourceManager.GetString(this.Name + "PageTitle") ?? this.PageTitle;
            ChangeLanguage(this, resourceManager);
        }

        /// <summary>
        /// Called before and when the page is shown.
        /// </summary>
        /// <param name="active">True when the page is shown; false while it slides in.</param>
        public virtual void DisplayingPage(bool active)
        {
        }

        /// <summary>
        /// Provides the help of the page.
        /// </summary>
        /// <returns>The help, or null for the application's general help.</returns>
        public virtual UserControl HelpContent()
        {
            return null;
        }

        /// <summary>
        /// Saves the application's settings.
        /// </summary>
        public void SaveSettings()
        {
            // Requires an application; a page built with the parameterless constructor has none,
            // and this call then throws.
            this.ApplicationObject.SaveSettings();
        }

        /// <summary>
        /// Called when the selected firearm has changed.
        /// </summary>
        /// <param name="firearm">The selected firearm.</param>
        public virtual void SelectedFirearmChanged(Firearm firearm)
        {
        }

        /// <summary>
        /// Puts the title and texts in place as soon as the page is built.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            this.ChangeLanguage(null);
        }

        /// <summary>
        /// Sets the texts of the named elements below the given element.
        /// </summary>
        /// <param name="parent">The element.</param>
        /// <param name="resourceManager">The resources.</param>
        private static void ChangeLanguage(DependencyObject parent, ResourceManager resourceManager)
        {
            // The logical tree can hold plain objects such as strings beside elements, so each
            // child is tested before use.
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
                var element = child as FrameworkElement;
                // Unnamed elements get no texts, but their children are still visited by the
                // recursion below.
                if (element != null && !string.IsNullOrEmpty(element.Name))
                {
                    // All three keys are looked up for every named element; a key that does not
                    // fit the element's kind is ignored.
                    var text = resourceManager.GetString(element.Name + "_Text");
                    var content = resourceManager.GetString(element.Name + "_Content");
                    var toolTip = resourceManager.GetString(element.Name + "_ToolTip");
                    // Only a TextBlock takes "_Text"; other elements with such a resource are left
                    // unchanged.
                    if (text != null && element is TextBlock)
                    {
                        ((TextBlock)element).Text = text;
                    }

                    if (content != null && element is ContentControl)
                    {
                        ((ContentControl)element).Content = content;
                    }

                    // Any FrameworkElement can take a tooltip, so this needs no type test.
                    if (toolTip != null)
                    {
                        element.ToolTip = toolTip;
                    }
                }

                // Recursion covers the whole subtree, so a named element nested at any depth is
                // reached.
                if (child is DependencyObject)
                {
                    ChangeLanguage((DependencyObject)child, resourceManager);
                }
            }
        }
    }
}
