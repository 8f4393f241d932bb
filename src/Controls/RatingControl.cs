namespace LORRIVEX.Framework.UI.WPF.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Shows a rating of one to five stars; a click on a star sets it.
    /// </summary>
    public class RatingControl : UserControl
    {
        /// <summary>
        /// The rating property.
        /// </summary>
        public static readonly DependencyProperty RatingProperty = DependencyProperty.Register(
            "Rating", typeof(int), typeof(RatingControl), new FrameworkPropertyMetadata(5, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RatingControl)d).Update()));

        private static readonly string[] Texts = { "Poor", "Fair", "Good", "Very good", "Excellent" };

        private readonly StackPanel _panel = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly TextBlock _text = new TextBlock { Margin = new Thickness(5, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };

        /// <summary>
        /// Initializes a new instance of the <see cref="RatingControl"/> class.
        /// </summary>
        public RatingControl()
        {
            for (var i = 1; i <= 5; i++)
            {
                var rating = i;
                var star = new ToggleButton { Content = "\u2605", Width = 22 };
                star.Click += (s, e) =>
                {
                    Rating = rating;
                    Update();
                };
                _panel.Children.Add(star);
            }

            _panel.Children.Add(_text);
            Content = _panel;
            Update();
        }

        /// <summary>
        /// Gets or sets the rating, 1 to 5.
        /// </summary>
        public int Rating
        {
            get { return (int)GetValue(RatingProperty); }
            set { SetValue(RatingProperty, value); }
        }

        /// <summary>
        /// Gets the text of the rating.
        /// </summary>
        public string RatingText => Rating >= 1 && Rating <= 5 ? Texts[Rating - 1] : string.Empty;

        private void Update()
        {
            for (var i = 0; i < 5; i++)
            {
                ((ToggleButton)_panel.Children[i]).IsChecked = i < Rating;
            }

            _text.Text = RatingText;
        }
    }
}
