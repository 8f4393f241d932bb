using System;
using System.Globalization;
using DevExpress.Xpf.Grid;
using LORRIVEX.Framework.Authorization.Entities;
using LORRIVEX.Framework.Resources;
using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;
using IValueConverter = System.Windows.Data.IValueConverter;

namespace LORRIVEX.Framework.UI.WPF.Authorization
{
    /// <summary>
    /// Changes the header text of the user permission list
    /// </summary>
    public class UserHeaderTextConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets a backreference to the view model
        /// </summary>
        public static IUserEditViewModel Model { get; set; }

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
            // The header stays empty when the value is not group data or the permission has no
            // application.
            string textValue = string.Empty;

            if (value is GridGroupValueData)
            {
                // Precondition: the grouped row must be a PermissionInfo, since no null check
                // follows before Application is read.
                var values = (value as GridGroupValueData).RowData.Row as PermissionInfo;
                var application = values.Application;

                if (application != null)
                {
                    // Permissions of the authorization application itself appear under the
                    // localized general heading; every other group shows its own application name.
                    if (application.ApplicationId != Model.AuthorizationApplicationId)
                        textValue = application.ApplicationName;
                    else
                        textValue = LocalizableStrings.authorization_applicationgeneral;
                }
            }

            // Model is static and must be set before grouping renders, because the comparison
            // above reads it.
            return textValue;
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
            // Header text is display only, so nothing is converted back.
            return null;
        }

        #endregion
    }
}
