/*
 * A small status item for one process step, exposing Success, Processing and Message as dependency
 * properties. It starts in the processing state. The constructor points the data context of its
 * three named child elements at the control itself, so their bindings resolve against these
 * properties instead of an inherited data context.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace LORRIVEX.Framework.UI.WPF.Controls
{
    /// <summary>
    /// Interaction logic for SingleProcessItem.xaml
    /// </summary>
    public partial class SingleProcessItem : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered without metadata, so Success defaults to false and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty SuccessProperty =
            DependencyProperty.Register("Success", typeof(bool), typeof(SingleProcessItem));

        public bool Success
        {
            get { return (bool)this.GetValue(SuccessProperty); }
            set { this.SetValue(SuccessProperty, value); }
        }

        public static readonly DependencyProperty ProcessingProperty =
            DependencyProperty.Register("Processing", typeof(bool), typeof(SingleProcessItem));

        public bool Processing
        {
            get { return (bool)this.GetValue(ProcessingProperty); }
            set { this.SetValue(ProcessingProperty, value); }
        }

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(SingleProcessItem));

        public string Message
        {
            get { return (string)this.GetValue(MessageProperty); }
            set { this.SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Raised only through OnPropertyChanged; changes to the dependency properties reach
        /// bindings through the property system instead.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public SingleProcessItem()
        {
            this.InitializeComponent();

            // Set after InitializeComponent, so a new item starts as busy instead of with the
            // false default.
            this.Processing = true;
            // The context is set on each element and not on the control, so the control's own
            // DataContext stays as inherited from its parent.
            this.uiImage.DataContext = this;
            this.uiProcess.DataContext = this;
            this.uiMessage.DataContext = this;
        }

        #region "Methods"

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a property setter can call this
        /// with no argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
