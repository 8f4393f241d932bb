using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LORRIVEX.Framework.UI.WPF.Controls
{
    public partial class PagerControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to 20, which is one of the PageSizes entries. A change also announces
        /// TotalPages.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register("PageSize", typeof(uint), typeof(PagerControl), new FrameworkPropertyMetadata((uint)20,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PageSizeChanged));

        /// <summary>
        /// Gets or sets the number of items to display on a page.
        /// </summary>
        public uint PageSize
        {
            get
            {
                return (uint)GetValue(PageSizeProperty);
            }
            set
            {
                SetValue(PageSizeProperty, value);
            }
        }

        public static readonly DependencyProperty PageSizesProperty =
            DependencyProperty.Register("PageSizes", typeof(IEnumerable<uint>), typeof(PagerControl));

        /// <summary>
        /// Gets or sets the page sizes.
        /// </summary>
        public IEnumerable<uint> PageSizes
        {
            get
            {
                return GetValue(PageSizesProperty) as IEnumerable<uint>;
            }
            set
            {
                SetValue(PageSizesProperty, value);
            }
        }

        /// <summary>
        /// Pages are numbered from 1, so 1 is both the default and the lowest value.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage", typeof(uint), typeof(PagerControl), new FrameworkPropertyMetadata((uint)1,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Gets or sets the current page.
        /// </summary>
        public uint CurrentPage
        {
            get
            {
                return (uint)GetValue(CurrentPageProperty);
            }
            set
            {
                SetValue(CurrentPageProperty, value);
            }
        }

        public static readonly DependencyProperty TotalItemsProperty =
            DependencyProperty.Register("TotalItems", typeof(uint), typeof(PagerControl), new FrameworkPropertyMetadata((uint)0,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, TotalItemsChanged));

        /// <summary>
        /// Gets or sets the total items to display.
        /// </summary>
        public uint TotalItems
        {
            get
            {
                return (uint)GetValue(TotalItemsProperty);
            }
            set
            {
                SetValue(TotalItemsProperty, value);
            }
        }

        /// <summary>
        /// Gets the total pages.
        /// </summary>
        public uint TotalPages
        {
            // Never less than 1. No items, or a page size of zero, still counts as one page, which
            // also keeps the division below from dividing by zero.
            get
            {
                if (this.TotalItems == 0 || this.PageSize == 0)
                {
                    return 1;
                }
                else
                {
                    // Divides as decimal so the ceiling sees the fraction, e.g. 45 items at 20 per
                    // page gives 2.25, rounded up to 3.
                    return (uint)Math.Ceiling((decimal)this.TotalItems / this.PageSize);
                }
            }
        }

        public PagerControl()
        {
            this.PageSizes = new List<uint> { 10, 20, 50, 100, 250, 500 };
            this.PageSize = 20;
            this.TotalItems = 0;
            this.InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// TotalPages is a plain property, so its change is announced through PropertyChanged
        /// whenever one of its inputs changes.
        /// </summary>
        private static void PageSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A larger page size leaves fewer pages, so the current page is pulled back as well.
            TotalItemsChanged(d, e);
        }

        private static void TotalItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pager = d as PagerControl;
            pager.OnPropertyChanged("TotalPages");

            // Pulls the current page back when the list shrinks, e.g. page 5 of 100 items at 20
            // per page becomes page 2 once TotalItems drops to 30.
            if (pager.CurrentPage > pager.TotalPages)
            {
                if (pager.TotalPages > 0)
                {
                    pager.CurrentPage = pager.TotalPages;
                }
                else
                {
                    pager.CurrentPage = 1;
                }
            }
        }

        /// <summary>
        /// Handles the click event of the first page button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnFirstPageClick(object sender, RoutedEventArgs e)
        {
            CurrentPage = 1;
        }

        /// <summary>
        /// Handles the click event of the previous page button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnPreviousClick(object sender, RoutedEventArgs e)
        {
            // Stops at page 1 so the unsigned value never goes below the first page.
            if (CurrentPage > 1)
            {
                CurrentPage--;
            }
        }

        /// <summary>
        /// Handles the click event of the next page button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnNextPageClick(object sender, RoutedEventArgs e)
        {
            // Stops on the last page, as computed from TotalItems and PageSize.
            if (CurrentPage < TotalPages)
            {
                CurrentPage++;
            }
        }

        /// <summary>
        /// Handles the click event of the last page button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLastPageClick(object sender, RoutedEventArgs e)
        {
            CurrentPage = TotalPages;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copies the handler first so a subscriber leaving between the check and the call
            // cannot cause a call on null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
