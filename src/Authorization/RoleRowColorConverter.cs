using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using LORRIVEX.Framework.Authorization.Entities;
using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;

namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    /// <summary>
    /// Allows changing the appearance of the rows in the Roles list view
    /// </summary>
    public class RoleRowColorConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets a backreference to the view model
        /// </summary>
        public static IRoleOverviewViewModel Model { get; set; }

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
            // A null brush leaves the row's default background, so only restricted roles are
            // shaded.
            SolidColorBrush color = null;
            // Based on the current values in the row decide which color to change the background of the row
            Role role = null;
            // Values that are not grid row data, or rows that hold no Role, fall through and stay
            // unshaded.
            if (value is RowData)
                role = (value as RowData).Row as Role;
            if (role != null)
            {
                // Model is static and must be set before the grid renders; a null Model throws
                // here.
                var handlebleRole = Model.CanBeHandledByCurrentUser(role);
                var editableRole = Model.CanBeEditedByCurrentUser(role);
                // Shaded when either check fails, so a role the user may handle but not edit is
                // still shaded.
                if (editableRole == false || handlebleRole == false)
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
            // One-way conversion; nothing is written back to the row.
            return null;
        }

        #endregion
    }
}
