/*
 * Shows up to three clickable tiles, Help, Create and Open, each with a title, a description, an
 * icon and a visibility set through registered properties. Each property's static change callback
 * copies the new value into a named element of the XAML, so the panel's look follows whatever a
 * binding or setter supplies. Clicking a tile raises a bubbling routed event, so any ancestor
 * element can handle Help, Create or Open without holding a reference to the panel. The three
 * tiles repeat the same set of four properties, callbacks and one event, so a change to one tile's
 * wiring usually has to be repeated for the others.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace UI.customControls
{
    /// <summary>Interaction logic for EmptyStateCardPanel.xaml</summary>
    public partial class EmptyStateCardPanel : UserControl
    {
        public EmptyStateCardPanel()
        {
            // The named text blocks, images and tiles used by every change callback exist only
            // after this call.
            InitializeComponent();
        }

        #region Properties for Help Tile
        /// <summary>
        /// The default is null, and the change callback runs only when the value actually changes,
        /// so TB_HelpTitle keeps its markup text until a different value is set.
        /// </summary>
        public static readonly DependencyProperty HelpTitleProperty =
            DependencyProperty.Register(nameof(HelpTitle), typeof(string), typeof(EmptyStateCardPanel),
                new PropertyMetadata(null, OnHelpTitleChanged));

        public string HelpTitle
        {
            get { return (string)GetValue(HelpTitleProperty); }
            set { SetValue(HelpTitleProperty, value); }
        }

        /// <summary>
        /// The callback is static because registered callbacks receive the owning instance as d,
        /// and the type check casts it back to the panel.
        /// </summary>
        private static void OnHelpTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EmptyStateCardPanel control)
            {
                // A null or non-string value fails the pattern, so clearing HelpTitle leaves the
                // previous text shown rather than blanking it.
                if (e.NewValue is string newTitle)
                {
                    control.TB_HelpTitle.Text = newTitle;
                }
            }
        }

        /// <summary>
        /// Feeds TB_HelpDescription the same way HelpTitle feeds TB_HelpTitle, with the same null
        /// default.
        /// </summary>
        public static readonly DependencyProperty HelpDescriptionProperty =
            DependencyProperty.Register(nameof(HelpDescription), typeof(string), typeof(EmptyStateCardPanel),
                new PropertyMetadata(null, OnHelpDescriptionChanged));

        public string HelpDescription
        {
            get { return (string)GetValue(HelpDescriptionProperty); }
            set { SetValue(HelpDescriptionProperty, value); }
        }

        private static void OnHelpDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EmptyStateCardPanel control)
            {
                // Setting null leaves the old description in the text block, because null does not
                // match the string pattern.
                if (e.NewValue is string newDescription)
                {
                    control.TB_HelpDescription.Text = newDescription;
                }
            }
        }

        /// <summary>
        /// Because the property is typed as ImageSource, a binding can supply any image source,
        /// such as a BitmapImage or a DrawingImage, and the value goes to Img_Help unchanged.
        /// </summary>
        public static readonly DependencyProperty HelpIconProperty =
            DependencyProperty.Register(nameof(HelpIcon), typeof(ImageSource), typeof(EmptyStateCardPanel),
                new PropertyMetadata(null, OnHelpIconChanged));

        public ImageSource HelpIcon
        {
            get { return (ImageSource)GetValue(HelpIconProperty); }
            set { SetValue(HelpIconProperty, value); }
        }

        private static void OnHelpIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EmptyStateCardPanel control)
            {
                // Null fails the pattern, so removing the icon does not clear Img_Help.Source.
                if (e.NewValue is ImageSource newSource)
                {
                    control.Img_Help.Source = newSource;
                }
            }
        }

        /// <summary>
        /// The default is Visible, and the callback fires only on a change from the current value.
        /// Setting Visible first therefore does nothing, and Tile_Help keeps whatever visibility
        /// its markup gives it, whereas setting Collapsed and then Visible does reach the tile.
        /// </summary>
        public static readonly DependencyProperty HelpVisibilityProperty =
            DependencyProperty.Register(nameof(HelpVisibility), typeof(Visibility), typeof(EmptyStateCardPanel),
                new PropertyMetadata(Visibility.Visible, OnHelpVisibilityChanged));

        public Visibility HelpVisibility
        {
            get { return (Visibility)GetValue(HelpVisibilityProperty); }
            set { SetValue(HelpVisibilityProperty, value); }
        }

        private static void OnHelpVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EmptyStateCardPanel control)
            {
                if (e.NewValue is Visibility visibility)
                {
                    control.Tile_Help.Visibility = visibility;
                }
            }
        }

        /// <summary>
        /// The custom add and remove route subscriptions through the element's routed-event store,
        /// so both handlers attached in XAML and handlers added on an ancestor with AddHandler
        /// receive the event.
        /// </summary>
        public event RoutedEventHandler HelpClick
        {
            add { AddHandler(HelpClickEvent, value); }
            remove { RemoveHandler(HelpClickEvent, value); }
        }

        /// <summary>
        /// Bubble routing sends the event from the panel up through its ancestors until a handler
        /// sets Handled.
        /// </summary>
        public static readonly RoutedEvent HelpClickEvent =
            EventManager.RegisterRoutedEvent(nameof(HelpClick),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(EmptyStateCardPanel));

        /// <summary>
        /// Occurs when the Help Tile is clicked.
        /// </summary>
        private void Tile_Help_Click(object sender, MouseButtonEventArgs e)
        {
            // Only a new RoutedEventArgs naming HelpClickEvent is raised, and the mouse arguments
            // are not passed on. Handlers therefore cannot tell which button or position was used,
            // and the mouse event itself stays unhandled.
            RaiseEvent(new RoutedEventArgs(HelpClickEvent));
        }

        #endregion

        #region Properties for Create Tile
        /// <summary>
        /// The Create tile repeats the Help tile's scheme: CreateTitle feeds TB_CreateTitle, keeps
        /// a null default and updates only on a change.
        /// </summary>
        public static readonly DependencyProperty CreateTitleProperty =
            DependencyProperty.Register(nameof(CreateTitle), typeof(string), typeof(EmptyStateCardPanel),
                new PropertyMetadata(null, OnCreateTitleChanged));

        public string CreateTitle
        {
            get { return (string)GetValue(CreateTitleProperty); }
            set { SetValue(CreateTitleProperty, value); }
        }

        private static void OnCreateTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EmptyStateCardPanel control)
            {
                // Null or non-string values leave TB_CreateTitle showing its last text.
                if (e.NewValue is string newTitle)
                {
                    control.TB_CreateTitle.Text = newTitle;
                }
            }
        }

        public static readonly DependencyProperty CreateDescriptionProperty =
            DependencyProperty.Register(nameof(CreateDescription), typeof(string), typeof(EmptyStateCardPanel),
                new PropertyMetadata(null, OnCreateDescriptionChanged));

        public string CreateDescription
        {
            get { return (string)GetValue(CreateDescriptionProperty); }
            set { SetValue(CreateDescriptionProperty, value); }
        }

        private static void OnCreateDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EmptyStateCardPanel control)
            {
                // As with the Help tile, clearing CreateDescription does not clear the text block.
                if (e.NewValue is string newDescription)
                {
                    control.TB_CreateDescription.Text = newDescription;
                }
            }
        }

        public static readonly DependencyProperty CreateIconProperty =
            DependencyProperty.Register(nameof(CreateIcon), typeof(ImageSource), typeof(EmptyStateCardPanel),
                new PropertyMetadata(null, OnCreateIconChanged));

        public ImageSource CreateIcon
        {
            get { return (ImageSource)GetValue(CreateIconProperty); }
            set { SetValue(CreateIconProperty, value); }
        }

        private static void OnCreateIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EmptyStateCardPanel control)
            {
                // A null icon is ignored, keeping the last image in Img_Create.
                if (e.NewValue is ImageSource newSource)
                {
                    control.Img_Create.Source = newSource;
                }
            }
        }

        /// <summary>
        /// Like HelpVisibility, this defaults to Visible, so Tile_Create follows its markup until a
        /// different value is set.
        /// </summary>
        public static readonly DependencyProperty CreateVisibilityProperty =
            DependencyProperty.Register(nameof(CreateVisibility), typeof(Visibility), typeof(EmptyStateCardPanel),
                new PropertyMetadata(Visibility.Visible, OnCreateVisibilityChanged));

        public Visibility CreateVisibility
        {
            get { return (Visibility)GetValue(CreateVisibilityProperty); }
            set { SetValue(CreateVisibilityProperty, value); }
        }

        private static void OnCreateVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EmptyStateCardPanel control)
            {
                if (e.NewValue is Visibility visibility)
                {
                    control.Tile_Create.Visibility = visibility;
                }
            }
        }

        /// <summary>
        /// This is subscribed the same way as HelpClick, through the routed-event store rather than
        /// a delegate field.
        /// </summary>
        public event RoutedEventHandler CreateClick
        {
            add { AddHandler(CreateClickEvent, value); }
            remove { RemoveHandler(CreateClickEvent, value); }
        }

        public static readonly RoutedEvent CreateClickEvent =
            EventManager.RegisterRoutedEvent(nameof(CreateClick),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(EmptyStateCardPanel));

        /// <summary>
        /// Occurs when the Create Tile is clicked.
        /// </summary>
        private void Tile_Create_Click(object sender, MouseButtonEventArgs e)
        {
            // RaiseEvent makes the panel the source, and the event then bubbles to ancestors that
            // registered for CreateClickEvent.
            RaiseEvent(new RoutedEventArgs(CreateClickEvent));
        }
        #endregion

        #region Properties for Open Tile
        /// <summary>
        /// The Open tile follows the same scheme and writes OpenTitle into TB_OpenTitle when the
        /// value changes to a string.
        /// </summary>
        public static readonly DependencyProperty OpenTitleProperty =
            DependencyProperty.Register(nameof(OpenTitle), typeof(string), typeof(EmptyStateCardPanel),
                new PropertyMetadata(null, OnOpenTitleChanged));

        public string OpenTitle
        {
            get { return (string)GetValue(OpenTitleProperty); }
            set { SetValue(OpenTitleProperty, value); }
        }

        private static void OnOpenTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EmptyStateCardPanel control)
            {
                if (e.NewValue is string newTitle)
                {
                    control.TB_OpenTitle.Text = newTitle;
                }
            }
        }

        public static readonly DependencyProperty OpenDescriptionProperty =
            DependencyProperty.Register(nameof(OpenDescription), typeof(string), typeof(EmptyStateCardPanel),
                new PropertyMetadata(null, OnOpenDescriptionChanged));

        public string OpenDescription
        {
            get { return (string)GetValue(OpenDescriptionProperty); }
            set { SetValue(OpenDescriptionProperty, value); }
        }

        private static void OnOpenDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EmptyStateCardPanel control)
            {
                if (e.NewValue is string newDescription)
                {
                    // Only string values reach TB_OpenDescription, so null keeps the old
                    // description.
                    control.TB_OpenDescription.Text = newDescription;
                }
            }
        }

        public static readonly DependencyProperty OpenIconProperty =
            DependencyProperty.Register(nameof(OpenIcon), typeof(ImageSource), typeof(EmptyStateCardPanel),
                new PropertyMetadata(null, OnOpenIconChanged));

        public ImageSource OpenIcon
        {
            get { return (ImageSource)GetValue(OpenIconProperty); }
            set { SetValue(OpenIconProperty, value); }
        }

        private static void OnOpenIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EmptyStateCardPanel control)
            {
                if (e.NewValue is ImageSource newSource)
                {
                    // Img_Open is updated only with a non-null ImageSource.
                    control.Img_Open.Source = newSource;
                }
            }
        }

        /// <summary>
        /// The default is Visible, so Tile_Open hides only after OpenVisibility is set to Hidden or
        /// Collapsed.
        /// </summary>
        public static readonly DependencyProperty OpenVisibilityProperty =
            DependencyProperty.Register(nameof(OpenVisibility), typeof(Visibility), typeof(EmptyStateCardPanel),
                new PropertyMetadata(Visibility.Visible, OnOpenVisibilityChanged));

        public Visibility OpenVisibility
        {
            get { return (Visibility)GetValue(OpenVisibilityProperty); }
            set { SetValue(OpenVisibilityProperty, value); }
        }

        private static void OnOpenVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EmptyStateCardPanel control)
            {
                if (e.NewValue is Visibility visibility)
                {
                    // Hidden keeps the tile's layout space while Collapsed removes it, so the
                    // choice may shift the remaining tiles.
                    control.Tile_Open.Visibility = visibility;
                }
            }
        }

        public event RoutedEventHandler OpenClick
        {
            add { AddHandler(OpenClickEvent, value); }
            remove { RemoveHandler(OpenClickEvent, value); }
        }

        /// <summary>
        /// This is registered with the panel as owner type, so handlers elsewhere refer to
        /// EmptyStateCardPanel.OpenClickEvent.
        /// </summary>
        public static readonly RoutedEvent OpenClickEvent =
            EventManager.RegisterRoutedEvent(nameof(OpenClick),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(EmptyStateCardPanel));

        /// <summary>
        /// Occurs when the Open Tile is clicked.
        /// </summary>
        private void Tile_Open_Click(object sender, MouseButtonEventArgs e)
        {
            // Only the Open event is raised here, because each tile's click handler raises its own
            // event and the three never trigger each other.
            RaiseEvent(new RoutedEventArgs(OpenClickEvent));
        }
        #endregion
    }
}
