using System;
using System.Windows;

using LORRIVEX.Framework.UI.ViewModels.Interfaces;

namespace LORRIVEX.Framework.UI.WPF.Controls.Settings
{
    /// <summary>
    /// Interaction logic for DatabaseSettingsControl.xaml.
    /// </summary>
    public partial class DatabaseSettingsControl
    {
        /// <summary>
        /// Gets view model.
        /// </summary>
        public IDatabaseSettingsViewModel Model => DataContext as IDatabaseSettingsViewModel;

        /// <summary>
        /// Saved event.
        /// </summary>
        public static readonly RoutedEvent SavedEvent = EventManager.RegisterRoutedEvent("Saved", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SaveCancelToolBar));

        /// <summary> 
        /// Canceled event.
        /// </summary> 
        public static readonly RoutedEvent CanceledEvent = EventManager.RegisterRoutedEvent("Canceled", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SaveCancelToolBar));

        /// <summary>
        /// Fires when content is saved.
        /// </summary>
        public event RoutedEventHandler Saved
        {
            add => AddHandler(SavedEvent, value);
            remove => RemoveHandler(SavedEvent, value);
        }

        /// <summary>
        /// Fires when changes have been cancelled.
        /// </summary>
        public event RoutedEventHandler Canceled
        {
            add => AddHandler(CanceledEvent, value);
            remove => RemoveHandler(CanceledEvent, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseSettingsControl"/> class.
        /// </summary>
        public DatabaseSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseSettingsControl"/> class.
        /// </summary>
        /// <param name="model">
        /// View model.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="model"/> is a null reference.
        /// </exception>
        public DatabaseSettingsControl(IDatabaseSettingsViewModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // Unlike the view, DataContext is set after InitializeComponent, so bindings first
            // evaluate without a model.
            InitializeComponent();

            DataContext = model;
        }

        /// <summary>
        /// Requires DataContext to be an IDatabaseSettingsViewModel. Otherwise Model is null and
        /// this throws.
        /// </summary>
        private async void OnSave(object sender, RoutedEventArgs e)
        {
            // Saved is raised only after SaveAsync completes. If the save throws, the exception
            // escapes this async void handler and Saved is not raised.
            await Model.SaveAsync();
            var newEventArgs = new RoutedEventArgs(SavedEvent);
            RaiseEvent(newEventArgs);
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // The model handles the cancel first, so Canceled handlers run after it.
            Model.Cancel();
            var newEventArgs = new RoutedEventArgs(CanceledEvent);
            RaiseEvent(newEventArgs);
        }
    }
}
