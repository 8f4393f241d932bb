using System;
using System.Globalization;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using LORRIVEX.Framework.Authorization.Entities;
using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
using IValueConverter = System.Windows.Data.IValueConverter;

namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    /// <summary>
    /// Allows changing the appearance of the rows in the Users list view
    /// </summary>
    public class UserRowColorConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets a backreference to the view model
        /// </summary>
        public static IUserOverviewViewModel Model { get; set; }

        #region IValueConverter Members

        /// <summary>
        /// Converts the original value into a new value based on certain rules
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetType">Target type for the conversion</param>
        /// <param name="parameter">Parameter of the conversion</param>
        /// <param name="culture">Culture used for the conversion</param>
        /// <returns>A converted value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null brush leaves the row's default background.
            SolidColorBrush color = null;
            // Based on the current values in the row decide which color to change the background of the row
            User user = null;
            if (value is RowData)
                user = (value as RowData).Row as User;
            if (user != null)
            {
                // The current user's own row counts as handleable even when
                // CanBeHandledByCurrentUser returns false.
                var potentialEnabledUserObjects =
                    user.UserId == Model.CurrentUser.UserId || Model.CanBeHandledByCurrentUser(user);
                // Editable needs all three: edit rights on this user, the general right to modify
                // users, and handleable or own row.
                var isEditableUser = (Model.CanBeEditedByCurrentUser(user) && Model.CanCurrenUserModifyUsers()) &&
                                     potentialEnabledUserObjects;
                // The current user's own row is never shaded. Example: without the modify-users
                // right every other row is shaded, while the own row keeps its default background.
                if (isEditableUser == false && user.UserId != Model.CurrentUser.UserId)
                    color = Brushes.PapayaWhip;
            }

            return color;
        }

        /// <summary>
        /// Converts the new value back into the originating value
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetType">Target type for the conversion</param>
        /// <param name="parameter">Parameter of the conversion</param>
        /// <param name="culture">Culture used for the conversion</param>
        /// <returns>A converted value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way conversion; nothing is written back.
            return null;
        }

        #endregion
    }
}
