/*
 * Shows one plugin page at a time from PluginHelper.GetPageControlList and slides between pages
 * horizontally, while five title labels slide along to show neighbouring titles. Each move sets
 * lastPage and currentPage, then MovePageLeft or MovePageRight shifts the shown page from
 * ActivePage into OutgoingPage, puts the target in IncomingPage, refills the labels and starts
 * translate animations. When the incoming 600 ms slide completes, PageInComplete moves the target
 * into ActivePage, empties OutgoingPage, clears the animating flag and notifies the page.
 * InitializePages must run first to show page 0, and the click handlers share the animating flag
 * under a lock so a click during a slide does not start a second move.
 */
namespace InfinitySeven
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using InfinityPluginInterface;

    /// <summary>
    /// Interaction logic for PageSlider.xaml.
    /// </summary>
    public partial class PageSlider : UserControl
    {
        /// <summary>
        /// The lock object.
        /// </summary>
        readonly Object myLock = new Object();

        /// <summary>
        /// Animating flag.
        /// </summary>
        bool animating;

        /// <summary>
        /// The clicks while animating.
        /// </summary>
        int clicksWhileAnimating;

        /// <summary>
        /// The current page.
        /// </summary>
        int currentPage = -1;

        /// <summary>
        /// The page shown before the current one.
        /// </summary>
        int lastPage = -1;

        /// <summary>
        /// Current active title header.
        /// </summary>
        TextBlock currentActiveBlock;

        /// <summary>
        /// Current incoming title header.
        /// </summary>
        TextBlock currentNextBlock;

        /// <summary>
        /// Current outgoing title header.
        /// </summary>
        TextBlock currentPreviousBlock;

        /// <summary>
        /// Initializes a new instance of the <see cref="PageSlider"/> class.
        /// </summary>
        public PageSlider()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Name of the page at currentPage, or an empty string before the first move (currentPage
        /// -1) or when that entry is not a PluginPage.
        /// </summary>
        public string ActivePageName
        {
            get
            {
                List<UserControl> pageControlList = PluginHelper.GetPageControlList();
                PluginPage                 page        = this.currentPage >= 0 ? pageControlList[this.currentPage] as PluginPage : null;

                if (page == null)
                {
                    return string.Empty;
                }

                return page.Name;
            }
        }

        /// <summary>
        /// Rewrites the three labels that currently hold the centre and neighbour roles with each
        /// page's PageTitleDisplay, so titles follow a language switch without any slide; a
        /// neighbour past either end gets an empty string.
        /// </summary>
        public void ChangeLanguage()
        {
            List<UserControl> pageControlList = PluginHelper.GetPageControlList();
            PluginPage                 previousPage = this.currentPage > 0 ? pageControlList[this.currentPage - 1] as PluginPage : null;
            PluginPage                 activePage   = this.currentPage >= 0 ? pageControlList[this.currentPage] as PluginPage : null;
            PluginPage                 nextPage     = this.currentPage < pageControlList.Count - 1 ? pageControlList[this.currentPage + 1] as PluginPage : null;

            // The three role fields are set together, and only once a PrepareMovePages method has
            // run, so before the first move there are no labels to refresh.
            if (this.currentActiveBlock != null)
            {
                this.currentActiveBlock.Text   = (activePage != null) ? activePage.PageTitleDisplay : string.Empty;
                this.currentNextBlock.Text     = (nextPage != null) ? nextPage.PageTitleDisplay : string.Empty;
                this.currentPreviousBlock.Text = (previousPage != null) ? previousPage.PageTitleDisplay : string.Empty;
            }
        }

        /// <summary>
        /// Add the help content to be shown in the ribbon area.
        /// </summary>
        /// <returns>UserControl.</returns>
        public UserControl GetHelpContent()
        {
            List<UserControl> pageControlList = PluginHelper.GetPageControlList();
            PluginPage pluginPage     = this.currentPage >= 0 ? pageControlList[this.currentPage] as PluginPage : null;
            UserControl helpControl   = null;

            if (pluginPage != null)
            {
                helpControl = pluginPage.HelpContent();
            }

            // Falls back to a new GenericHelp when no page is shown, when the entry is not a
            // PluginPage, or when the page's HelpContent returns null.
            return helpControl ?? (new GenericHelp());
        }

        /// <summary>
        /// The initialize pages.
        /// </summary>
        public void InitializePages()
        {
            this.MovingActivePageLabel.Text   = string.Empty;
            this.MovingNext2PageLabel.Text    = string.Empty;
            this.MovingNextPageLabel.Text     = string.Empty;
            this.MovingPrevious2PageLabel.Text = string.Empty;
            this.MovingPreviousPageLabel.Text = string.Empty;

            // On a fresh control currentPage is -1, so this forward move leaves lastPage at -1 and
            // currentPage at 0, and page 0 slides in with only its own title and the following
            // page's title filled.
            this.MoveToNextPage();
        }

        /// <summary>
        /// The jump to page.
        /// </summary>
        /// <param name="pageNumber">
        /// The page number.
        /// </param>
        public void JumpToPage(int pageNumber)
        {
            List<UserControl> pageControlList = PluginHelper.GetPageControlList();

            // A jump to the page already shown, or to an index outside the list, changes nothing.
            if (pageNumber != this.currentPage && pageNumber >= 0 && pageNumber < pageControlList.Count)
            {
                // A higher index slides content to the left, as a forward move does. For example,
                // jumping from 0 to 3 slides left, and the title row shows page 0 leaving and page
                // 3 arriving, with pages 1 and 2 skipped.
                bool moveLeft = pageNumber > this.currentPage;

                // lastPage must hold the old index before MovePageLeft or MovePageRight runs,
                // because the label titles are taken relative to it.
                this.lastPage = this.currentPage;
                this.currentPage = pageNumber;

                if (moveLeft)
                {
                    this.MovePageLeft();
                }
                else
                {
                    this.MovePageRight();
                }

                // At either end the button is disabled and also set Hidden; Hidden, unlike
                // Collapsed, keeps its layout space so the row does not shift.
                this.PreviousPage.IsEnabled = this.currentPage > 0;
                this.NextPage.IsEnabled     = this.currentPage < pageControlList.Count - 1;

                this.PreviousPage.Visibility = this.currentPage > 0 ? Visibility.Visible : Visibility.Hidden;
                this.NextPage.Visibility     = this.currentPage < pageControlList.Count - 1 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Finds the transform.
        /// </summary>
        /// <param name="incomingTransformGroup">The incoming transform group.</param>
        /// <returns>TranslateTransform.</returns>
        static TranslateTransform FindTransform(TransformGroup incomingTransformGroup)
        {
            // Returns the first TranslateTransform among the group's children, or null when the
            // group is null or holds none; callers then skip animating that element.
            TranslateTransform translateTransform = null;

            if (incomingTransformGroup != null)
            {
                foreach (Transform translate in incomingTransformGroup.Children)
                {
                    translateTransform = translate as TranslateTransform;

                    if (translateTransform != null)
                    {
                        break;
                    }
                }
            }

            return translateTransform;
        }

        /// <summary>
        /// Moves the control.
        /// </summary>
        /// <param name="source">
        /// The source Grid.
        /// </param>
        /// <param name="destination">
        /// The destination Grid.
        /// </param>
        static void MoveControl(Grid source, Grid destination)
        {
            // Children are copied out first because a WPF element cannot be added to a second
            // panel while it is still a child of the first, and the collection cannot change while
            // it is being enumerated.
            List<Object> children = new List<Object>();

            foreach (object child in source.Children)
            {
                children.Add(child);
            }

            source.Children.Clear();
            // The destination's old children are dropped, so OutgoingPage or ActivePage is emptied
            // before it receives the moved page.
            destination.Children.Clear();

            foreach (object child in children)
            {
                destination.Children.Add(child as UIElement);
            }
        }

        /// <summary>
        /// Allow the called page to initialize iteself.
        /// </summary>
        /// <param name="page">
        /// Page being displayed.
        /// </param>
        /// <param name="active">
        /// True if the page is displayed; false if it is loaded during animation.
        /// </param>
        static void NotifyPageDisplaying(PluginPage page, bool active)
        {
            // A null page, such as a list entry that is not a PluginPage, is skipped.
            if (page != null)
            {
                page.DisplayingPage(active);
            }
        }

        /// <summary>
        /// Move page to left.
        /// </summary>
        void MovePageLeft()
        {
            // Slides the page at currentPage in from the right while the shown page leaves to the
            // left, and shifts the title row one place left.
            List<UserControl> pageControlList = PluginHelper.GetPageControlList();

            // The shown page goes into OutgoingPage first, even when the list is empty, which
            // frees ActivePage; PageInComplete later refills it from IncomingPage.
            MoveControl(this.ActivePage, this.OutgoingPage);

            if (pageControlList.Count == 0)
            {
                return;
            }

            // Despite its name this is the page at the new currentPage, the one that slides in;
            // callers have already set currentPage to the target.
            UserControl outgoing = pageControlList[this.currentPage];

            // This must come before the animations are built: it sets the label texts and calls
            // UpdateLayout, and the From and To values below read the labels' ActualWidth for that
            // new text.
            this.PrepareMovePagesLeft(outgoing, pageControlList);

            // With IncomingPage 800 wide, the new page moves from x 800 to 0 over 600 ms while the
            // old page moves from 0 to -800.
            DoubleAnimation animationIncoming = new DoubleAnimation
                                                    {
                                                        From           = this.IncomingPage.ActualWidth,
                                                        To             = 0.0,
                                                        Duration       = new Duration(new TimeSpan(0, 0, 0, 0, 600)),
                                                        RepeatBehavior = new RepeatBehavior(1)
                                                    };

            // PageInComplete hangs only off this animation, the longest one (600 ms against 500 ms
            // for the titles), so it runs once all movement has ended.
            animationIncoming.Completed += this.PageInComplete;

            DoubleAnimation animationOutgoing = new DoubleAnimation
                                                    {
                                                        From           = 0.0,
                                                        To             = -this.IncomingPage.ActualWidth,
                                                        Duration       = new Duration(new TimeSpan(0, 0, 0, 0, 600)),
                                                        RepeatBehavior = new RepeatBehavior(1)
                                                    };

            // Title offsets use the IncomingPage width W and each label's own width w: a left
            // neighbour sits at -w, the centre at (W - w) / 2 and a right neighbour at W. With W
            // 800 and w 100, the previous title moves from -100 to -200, the old centre from 350
            // to -100, the next title from 800 to 350, and the one after next from 1000 to 800.
            DoubleAnimation animationTitlePrevious = new DoubleAnimation
                                                    {
                                                        From           = -this.MovingPreviousPageLabel.ActualWidth,
                                                        To             = -this.MovingPreviousPageLabel.ActualWidth * 2,
                                                        Duration       = new Duration(new TimeSpan(0, 0, 0, 0, 500)),
                                                        RepeatBehavior = new RepeatBehavior(1)
                                                    };

            DoubleAnimation animationTitleCurrent = new DoubleAnimation
                                                    {
                                                        From           = (this.IncomingPage.ActualWidth - this.MovingActivePageLabel.ActualWidth) / 2,
                                                        To             = -this.MovingActivePageLabel.ActualWidth,
                                                        Duration       = new Duration(new TimeSpan(0, 0, 0, 0, 500)),
                                                        RepeatBehavior = new RepeatBehavior(1)
                                                    };

            DoubleAnimation animationTitleNext = new DoubleAnimation
                                                    {
                                                        From           = this.IncomingPage.ActualWidth,
                                                        To             = (this.IncomingPage.ActualWidth - this.MovingNextPageLabel.ActualWidth) / 2,
                                                        Duration       = new Duration(new TimeSpan(0, 0, 0, 0, 500)),
                                                        RepeatBehavior = new RepeatBehavior(1)
                                                    };

            DoubleAnimation animationTitleNext2 = new DoubleAnimation
                                                    {
                                                        From           = this.IncomingPage.ActualWidth + this.MovingNext2PageLabel.ActualWidth * 2,
                                                        To             = this.IncomingPage.ActualWidth,
                                                        Duration       = new Duration(new TimeSpan(0, 0, 0, 0, 500)),
                                                        RepeatBehavior = new RepeatBehavior(1)
                                                    };

            // A single quadratic ease-out (Power 2) is shared by all six animations, so each
            // starts fast and slows into place.
            PowerEase easing = new PowerEase
                                   {
                                       EasingMode = EasingMode.EaseOut,
                                       Power = 2.0
                                   };

            animationIncoming.EasingFunction = easing;
            animationOutgoing.EasingFunction = easing;
            animationTitlePrevious.EasingFunction = easing;
            animationTitleCurrent.EasingFunction = easing; 
            animationTitleNext.EasingFunction = easing;
            animationTitleNext2.EasingFunction = easing;

            // Each element's RenderTransform must be a TransformGroup holding a TranslateTransform
            // for it to animate; any other transform makes FindTransform return null, and that
            // element stays where it is.
            TransformGroup incomingControlTransformGroup = this.IncomingPage.RenderTransform as TransformGroup;
            TransformGroup outgoingControlTransformGroup = this.OutgoingPage.RenderTransform as TransformGroup;
            var nextNext2Transform = this.MovingNext2PageLabel.RenderTransform as TransformGroup;
            var nextTransform = this.MovingNextPageLabel.RenderTransform as TransformGroup;
            var activeTransform = this.MovingActivePageLabel.RenderTransform as TransformGroup;
            var previousTransform = this.MovingPreviousPageLabel.RenderTransform as TransformGroup;

            TranslateTransform incomingTranslate = FindTransform(incomingControlTransformGroup);
            TranslateTransform outgoingTranslate = FindTransform(outgoingControlTransformGroup);
            TranslateTransform nextNext2Translate = FindTransform(nextNext2Transform);
            TranslateTransform nextTranslate = FindTransform(nextTransform);
            TranslateTransform activeTranslate = FindTransform(activeTransform);
            TranslateTransform previousTranslate = FindTransform(previousTransform);

            if (outgoingTranslate != null)
            {
                outgoingTranslate.BeginAnimation(TranslateTransform.XProperty, animationOutgoing);
            }

            if (nextNext2Translate != null)
            {
                nextNext2Translate.BeginAnimation(TranslateTransform.XProperty, animationTitleNext2);
            }

            if (nextTranslate != null)
            {
                nextTranslate.BeginAnimation(TranslateTransform.XProperty, animationTitleNext);
            }

            if (activeTranslate != null)
            {
                activeTranslate.BeginAnimation(TranslateTransform.XProperty, animationTitleCurrent);
            }

            if (previousTranslate != null)
            {
                previousTranslate.BeginAnimation(TranslateTransform.XProperty, animationTitlePrevious);
            }

            if (incomingTranslate != null)
            {
                incomingTranslate.BeginAnimation(TranslateTransform.XProperty, animationIncoming);
            }
        }

        /// <summary>
        /// The move page right.
        /// </summary>
        void MovePageRight()
        {
            // Mirror of MovePageLeft: the page at the new currentPage enters from the left and the
            // shown page leaves to the right.
            List<UserControl> pageControlList = PluginHelper.GetPageControlList();

            MoveControl(this.ActivePage, this.OutgoingPage);

            // As in MovePageLeft, this is the page at the already lowered currentPage, the one
            // sliding in.
            UserControl outgoing = pageControlList[this.currentPage];

            this.PrepareMovePagesRight(outgoing, pageControlList);

            // With IncomingPage 800 wide, the new page moves from -800 to 0 and the old one from 0
            // to 800.
            DoubleAnimation animationIncoming = new DoubleAnimation
                                                    {
                                                        From           = -this.IncomingPage.ActualWidth,
                                                        To             = 0.0,
                                                        Duration       = new Duration(new TimeSpan(0, 0, 0, 0, 600)),
                                                        RepeatBehavior = new RepeatBehavior(1)
                                                    };

            animationIncoming.Completed += this.PageInComplete;

            DoubleAnimation animationOutgoing = new DoubleAnimation
                                                    {
                                                        From           = 0.0,
                                                        To             = this.IncomingPage.ActualWidth,
                                                        Duration       = new Duration(new TimeSpan(0, 0, 0, 0, 600)),
                                                        RepeatBehavior = new RepeatBehavior(1)
                                                    };

            // With W 800 and label widths of 100, the next title leaves from 800 to 1000, the old
            // centre moves from 350 to 800 to become the right neighbour, the new page's title
            // moves from -100 to 350, and the title before it moves from -200 to -100.
            DoubleAnimation animationTitleNext = new DoubleAnimation
                                                    {
                                                        From           = this.IncomingPage.ActualWidth,
                                                        To             = this.IncomingPage.ActualWidth + this.MovingNextPageLabel.ActualWidth * 2,
                                                        Duration       = new Duration(new TimeSpan(0, 0, 0, 0, 500)),
                                                        RepeatBehavior = new RepeatBehavior(1)
                                                    };

            DoubleAnimation animationTitleCurrent = new DoubleAnimation
                                                    {
                                                        From           = (this.IncomingPage.ActualWidth - this.MovingActivePageLabel.ActualWidth) / 2,
                                                        To = this.IncomingPage.ActualWidth,
                                                        Duration       = new Duration(new TimeSpan(0, 0, 0, 0, 500)),
                                                        RepeatBehavior = new RepeatBehavior(1)
                                                    };

            DoubleAnimation animationTitlePrevious = new DoubleAnimation
                                                    {
                                                        From           = -this.MovingPreviousPageLabel.ActualWidth,
                                                        To             = (this.IncomingPage.ActualWidth - this.MovingPreviousPageLabel.ActualWidth)/2,
                                                        Duration       = new Duration(new TimeSpan(0, 0, 0, 0, 500)),
                                                        RepeatBehavior = new RepeatBehavior(1)
                                                    };

            DoubleAnimation animationTitlePrevious2 = new DoubleAnimation
                                                    {
                                                        From           = -(this.MovingPrevious2PageLabel.ActualWidth * 2),
                                                        To             = -this.MovingPrevious2PageLabel.ActualWidth,
                                                        Duration       = new Duration(new TimeSpan(0, 0, 0, 0, 500)),
                                                        RepeatBehavior = new RepeatBehavior(1)
                                                    }; 
            
            // This is the same shared quadratic ease-out as in MovePageLeft.
            PowerEase easing = new PowerEase
                                   {
                                       EasingMode = EasingMode.EaseOut,
                                       Power = 2.0
                                   };

            animationIncoming.EasingFunction = easing;
            animationOutgoing.EasingFunction = easing;
            animationTitleNext.EasingFunction = easing;
            animationTitleCurrent.EasingFunction = easing; 
            animationTitlePrevious.EasingFunction = easing;
            animationTitlePrevious2.EasingFunction = easing;

            TransformGroup incomingControlTransformGroup = this.IncomingPage.RenderTransform as TransformGroup;
            TransformGroup outgoingControlTransformGroup = this.OutgoingPage.RenderTransform as TransformGroup;
            var nextTransform = this.MovingNextPageLabel.RenderTransform as TransformGroup;
            var activeTransform = this.MovingActivePageLabel.RenderTransform as TransformGroup;
            var previousTransform = this.MovingPreviousPageLabel.RenderTransform as TransformGroup;
            var previous2Transform = this.MovingPrevious2PageLabel.RenderTransform as TransformGroup;

            TranslateTransform incomingTranslate = FindTransform(incomingControlTransformGroup);
            TranslateTransform outgoingTranslate = FindTransform(outgoingControlTransformGroup);
            TranslateTransform nextTranslate = FindTransform(nextTransform);
            TranslateTransform activeTranslate = FindTransform(activeTransform);
            TranslateTransform previousTranslate = FindTransform(previousTransform);
            TranslateTransform previous2Translate = FindTransform(previous2Transform);

            if (outgoingTranslate != null)
            {
                outgoingTranslate.BeginAnimation(TranslateTransform.XProperty, animationOutgoing);
            }

            if (incomingTranslate != null)
            {
                incomingTranslate.BeginAnimation(TranslateTransform.XProperty, animationIncoming);
            }

            if (nextTranslate != null)
            {
                nextTranslate.BeginAnimation(TranslateTransform.XProperty, animationTitleNext);
            }

            if (activeTranslate != null)
            {
                activeTranslate.BeginAnimation(TranslateTransform.XProperty, animationTitleCurrent);
            }

            if (previousTranslate != null)
            {
                previousTranslate.BeginAnimation(TranslateTransform.XProperty, animationTitlePrevious);
            }

            if (previous2Translate != null)
            {
                previous2Translate.BeginAnimation(TranslateTransform.XProperty, animationTitlePrevious2);
            }
        }

        /// <summary>
        /// Move to next page.
        /// </summary>
        void MoveToNextPage()
        {
            // There is no bound check here; the NextPage button is disabled at the last page,
            // which keeps clicks from pushing currentPage past the end.
            List<UserControl> pageControlList = PluginHelper.GetPageControlList();
            this.lastPage = this.currentPage;
            this.currentPage++;
            this.MovePageLeft();

            // Button state is recomputed from the new index. With 5 pages, reaching index 4
            // disables and hides NextPage, and any index above 0 enables PreviousPage.
            this.PreviousPage.IsEnabled = this.currentPage > 0;
            this.NextPage.IsEnabled     = this.currentPage < pageControlList.Count - 1;

            this.PreviousPage.Visibility = this.currentPage > 0 ? Visibility.Visible : Visibility.Hidden;
            this.NextPage.Visibility     = this.currentPage < pageControlList.Count - 1 ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// The move to previous page.
        /// </summary>
        void MoveToPreviousPage()
        {
            this.lastPage = this.currentPage;
            this.currentPage--;
            this.MovePageRight();
            this.PreviousPage.IsEnabled = this.currentPage > 0;
            // After stepping back there is always a page after the new one, so NextPage is enabled
            // and shown unconditionally.
            this.NextPage.IsEnabled     = true;
            this.NextPage.Visibility = Visibility.Visible;
            this.PreviousPage.Visibility = this.currentPage > 0 ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// The next page click.
        /// </summary>
        /// <param name="sender">
        /// The sender object.
        /// </param>
        /// <param name="e">
        /// The even args.
        /// </param>
        void NextPageClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The flag is tested and set under the lock so only one click starts a slide, and
            // PageInComplete clears it; the move itself runs outside the lock.
            lock (this.myLock)
            {
                if (this.animating)
                {
                    // Forward clicks during a slide count up and backward ones count down, but
                    // PageInComplete sets the count back to 0 without replaying it, so such clicks
                    // are dropped.
                    this.clicksWhileAnimating++;
                    return;
                }

                this.animating = true;
            }

            this.MoveToNextPage();
        }

        /// <summary>
        /// The page in complete.
        /// </summary>
        /// <param name="sender">
        /// The sender object.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        void PageInComplete(object sender, EventArgs e)
        {
            // Runs when the incoming page's translate animation completes, under the same lock the
            // click handlers use.
            lock (this.myLock)
            {
                // Moves the arrived page from IncomingPage into ActivePage and removes the old one
                // from OutgoingPage, leaving both side grids empty for the next slide.
                MoveControl(this.IncomingPage, this.ActivePage);
                this.OutgoingPage.Children.Clear();

                this.animating = false;

                // Whatever the sign of the counter, it ends at 0, so clicks made during the slide
                // are not carried over.
                if (this.clicksWhileAnimating > 0)
                {
                    this.clicksWhileAnimating = 0;
                }

                if (this.clicksWhileAnimating < 0)
                {
                    this.clicksWhileAnimating = 0;
                }

                // During the slide all three role labels are at half opacity; now the centred
                // title becomes fully opaque.
                this.currentPreviousBlock.Opacity = 0.5;
                this.currentNextBlock.Opacity = 0.5;
                this.currentActiveBlock.Opacity = 1.0;

                List<UserControl> pageControlList = PluginHelper.GetPageControlList();
                // Only after the slide does the new page get DisplayingPage(true); the page left
                // behind got false when the slide began.
                var activePage = pageControlList[this.currentPage] as PluginPage;
                NotifyPageDisplaying(activePage, true);

            }
        }

        /// <summary>
        /// Prepare for animation on the title labels.
        /// </summary>
        /// <param name="userControl">
        /// The UserControl on screen (to be replaced with the next one during animation).
        /// </param>
        /// <param name="pages">
        /// The pages.
        /// </param>
        void PrepareMovePagesLeft(UserControl userControl, List<UserControl> pages)
        {
            // A null control leaves the panels and labels untouched.
            if (userControl != null)
            {
                this.IncomingPage.Children.Clear();
                this.IncomingPage.Children.Add(userControl);

                // Titles are filled relative to lastPage: the two pages before it, lastPage
                // itself, the new page, and the page after the new one. With 5 pages, lastPage 2
                // and currentPage 3, the labels read pages 0, 1, 2, 3 and 4; on the first move
                // (lastPage -1, currentPage 0) only the next and next-after labels are filled.
                int currentHolder = this.lastPage;

                PluginPage previous2Page = currentHolder > 1 ? pages[currentHolder - 2] as PluginPage : null;
                PluginPage previousPage  = currentHolder > 0 ? pages[currentHolder - 1] as PluginPage : null;
                PluginPage activePage    = currentHolder >= 0 ? pages[currentHolder] as PluginPage : null;
                PluginPage nextPage      = pages[this.currentPage] as PluginPage;
                PluginPage next2Page     = this.currentPage < pages.Count - 1 ? pages[this.currentPage + 1] as PluginPage : null;

                // The page being left is told DisplayingPage(false) before its slide starts.
                NotifyPageDisplaying(activePage, false);

                this.MovingPrevious2PageLabel.Text  = (previous2Page != null) ? previous2Page.PageTitleDisplay : string.Empty;
                this.MovingPreviousPageLabel.Text  = (previousPage != null) ? previousPage.PageTitleDisplay : string.Empty;
                this.MovingActivePageLabel.Text    = (activePage != null) ? activePage.PageTitleDisplay : string.Empty;
                this.MovingNextPageLabel.Text      = (nextPage != null) ? nextPage.PageTitleDisplay : string.Empty;
                this.MovingNext2PageLabel.Text     = (next2Page != null) ? next2Page.PageTitleDisplay : string.Empty;
                // Labels keep fixed roles in the layout and are refilled on each move, so the role
                // fields are reassigned: the label sliding to the centre becomes the active one,
                // and its neighbours become previous and next for ChangeLanguage,
                // UserControlSizeChanged and PageInComplete.
                this.currentActiveBlock            = this.MovingNextPageLabel;
                this.currentPreviousBlock          = this.MovingActivePageLabel;
                this.currentNextBlock              = this.MovingNext2PageLabel;

                // All three roles start at half opacity, and PageInComplete raises the active one
                // to 1.0.
                this.currentActiveBlock.Opacity    = 0.5;
                this.currentPreviousBlock.Opacity  = 0.5;
                this.currentNextBlock.Opacity      = 0.5;

                // MovingTitles is only made visible here, so the title row first appears with a
                // forward move.
                this.MovingTitles.Visibility        = Visibility.Visible;
                
                // Forces a layout pass so each label's ActualWidth matches its new text before the
                // caller computes animation offsets from those widths.
                this.UpdateLayout();

                // The label two before is not animated on a left move, so it is parked at minus
                // twice its width; a new group also leaves behind any animation still running on
                // its old translate.
                TransformGroup incomingControlTransformGroup = new TransformGroup();
                incomingControlTransformGroup.Children.Add(new TranslateTransform(-this.MovingPrevious2PageLabel.ActualWidth * 2, 0.0));
                this.MovingPrevious2PageLabel.RenderTransform = incomingControlTransformGroup;
            }
        }

        /// <summary>
        /// Prepare for animation on the title labels.
        /// </summary>
        /// <param name="userControl">
        /// The UserControl on screen (to be replaced with the next one during animation).
        /// </param>
        /// <param name="pages">
        /// The pages.
        /// </param>
        void PrepareMovePagesRight(UserControl userControl, List<UserControl> pages)
        {
            // Mirror of PrepareMovePagesLeft: a null control leaves everything unchanged.
            if (userControl != null)
            {
                this.IncomingPage.Children.Clear();
                this.IncomingPage.Children.Add(userControl);

                int currentHolder = this.lastPage;

                // Titles are read around both indices: the page before the new one, the new page,
                // the old page (lastPage), and the two pages after it. With 5 pages, lastPage 3
                // and currentPage 2, the labels read pages 1, 2, 3 and 4, and the last label gets
                // an empty string.
                PluginPage previous2Page = this.currentPage > 0 ? pages[this.currentPage - 1] as PluginPage : null;
                PluginPage previousPage  = pages[this.currentPage] as PluginPage;
                PluginPage activePage    = currentHolder >= 0 ? pages[currentHolder] as PluginPage : null;
                PluginPage nextPage      = currentHolder < pages.Count - 1 ? pages[currentHolder + 1] as PluginPage: null;
                PluginPage next2Page     = currentHolder < pages.Count - 2 ? pages[currentHolder + 2] as PluginPage : null;

                NotifyPageDisplaying(activePage, false);

                this.MovingPrevious2PageLabel.Text  = (previous2Page != null) ? previous2Page.PageTitleDisplay : string.Empty;
                this.MovingPreviousPageLabel.Text   = (previousPage != null) ? previousPage.PageTitleDisplay : string.Empty;
                this.MovingActivePageLabel.Text     = (activePage != null) ? activePage.PageTitleDisplay : string.Empty;
                this.MovingNextPageLabel.Text       = (nextPage != null) ? nextPage.PageTitleDisplay : string.Empty;
                this.MovingNext2PageLabel.Text      = (next2Page != null) ? next2Page.PageTitleDisplay : string.Empty;
                // The label sliding to the centre becomes active, the one moving in from two
                // places back becomes previous, and the old centre becomes next.
                this.currentActiveBlock             = this.MovingPreviousPageLabel;
                this.currentPreviousBlock           = this.MovingPrevious2PageLabel;
                this.currentNextBlock               = this.MovingActivePageLabel;

                this.currentActiveBlock.Opacity     = 0.5;
                this.currentPreviousBlock.Opacity   = 0.5;
                this.currentNextBlock.Opacity       = 0.5;
                
                // This is the same layout pass as in PrepareMovePagesLeft, needed before the
                // caller reads the label widths.
                this.UpdateLayout();

                // The label two after is not animated on a right move, so it is parked at minus
                // twice its width.
                TransformGroup incomingControlTransformGroup = new TransformGroup();
                incomingControlTransformGroup.Children.Add(new TranslateTransform(-this.MovingNext2PageLabel.ActualWidth * 2, 0.0));
                this.MovingNext2PageLabel.RenderTransform = incomingControlTransformGroup;
            }
        }

        /// <summary>
        /// The previous page click.
        /// </summary>
        /// <param name="sender">
        /// The sender object.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        void PreviousPageClick(object sender, System.Windows.RoutedEventArgs e)
        {
            lock (this.myLock)
            {
                if (this.animating)
                {
                    // Backward clicks during a slide lower the counter, which PageInComplete
                    // resets to 0.
                    this.clicksWhileAnimating--;
                    return;
                }

                this.animating = true;
            }

            this.MoveToPreviousPage();
        }

        /// <summary>
        /// User control size changed.
        /// </summary>
        /// <param name="sender">
        /// The sender object.
        /// </param>
        /// <param name="e">
        /// The event we're responding to.
        /// </param>
        void UserControlSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Runs only once a page is shown and the label roles exist, and re-places the active
            // and next titles for the new width.
            if (this.currentPage >= 0 && this.currentActiveBlock != null)
            {
                double actualWidth = this.currentActiveBlock.ActualWidth;

                TransformGroup incomingControlTransformGroup = new TransformGroup();
                // The active title is re-centred at (W - w) / 2; with IncomingPage 1000 wide and
                // the title 120 wide, its offset becomes 440.
                TranslateTransform translate = new TranslateTransform((this.IncomingPage.ActualWidth - actualWidth) / 2, 0.0);
                incomingControlTransformGroup.Children.Add(translate);
                this.currentActiveBlock.RenderTransform = incomingControlTransformGroup;

                TransformGroup outgoingControlTransformGroup = new TransformGroup();
                // The next title is put at the right-neighbour offset W; the previous title keeps
                // its transform.
                TranslateTransform nextTranslate = new TranslateTransform((this.IncomingPage.ActualWidth), 0.0);
                outgoingControlTransformGroup.Children.Add(nextTranslate);
                this.currentNextBlock.RenderTransform = outgoingControlTransformGroup;
            }
        }
    }
}
