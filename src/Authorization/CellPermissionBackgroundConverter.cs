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
    /// Changes the background color for certain cells
    /// </summary>
    public class CellPermissionBackgroundConverter : IMultiValueConverter
    {
        /// <summary>
        /// Gets or sets a backreference to the view model
        /// </summary>
        public static IUserEditViewModel Model { get; set; }

        #region IMultiValueConverter Members

        /// <summary>
        /// Converts the original values into a new value based on certain rules
        /// </summary>
        /// <param name="values">Values to convert</param>
        /// <param name="targetType">Target type for the conversion</param>
        /// <param name="parameter">Parameter of the conversion</param>
        /// <param name="culture">Culture used for the conversion</param>
        /// <returns>A converted value</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null brush leaves the cell's default background.
            SolidColorBrush backgroundColor = null;

            // Binding order matters: index 1 must be the GridColumn and index 2 the cell's
            // RowData, while index 0 is not read here.
            var column = values[1] as GridColumn;
            // Untagged columns are not access-level columns and stay unshaded. A tag's text must
            // match an AccessControl member name, otherwise Enum.Parse throws.
            if (column.Tag != null)
            {
                // Get the access level
                var accessLevel =
                    (AccessControl) Enum.Parse(typeof (AccessControl), ((column.Tag).ToString()));

                // Get the permission
                var permissionInfo = (values[2] as RowData).Row as PermissionInfo;

                // Rows that hold no PermissionInfo keep the default background.
                if (permissionInfo != null)
                {
                    // Only the inherited flag decides the colour; the returned level is not used
                    // here.
                    bool isInherited;
                    var permissionLevel = Model.UserEdit.User.GetPermissionLevel(Model.AvailablePermissions,
                        permissionInfo.UniquePermissionId, accessLevel, out isInherited);

                    // Change color only if the rights are not inherited
                    if (!isInherited)
                        backgroundColor =
                            new SolidColorBrush(
                                (Color) ColorConverter.ConvertFromString("#FFF0E68C"));
                }
            }
            return backgroundColor;
        }

        /// <summary>
        /// Converts the new value back into the originating value
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetTypes">Target types for the conversion (original values)</param>
        /// <param name="parameter">Parameter of the conversion</param>
        /// <param name="culture">Culture used for the conversion</param>
        /// <returns>A converted value</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way conversion; no source values are produced.
            return null;
        }

        #endregion
    }
}
