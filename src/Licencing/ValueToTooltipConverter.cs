namespace LORRIVEX.Framework.UI.WPF.Licencing
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;
    using LORRIVEX.Framework.Licencing;
    using LORRIVEX.Framework.UI.ViewModels.Licencing.Interfaces;

    /// <summary>
    /// ValueToTooltipConverter
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    public class ValueToTooltipConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        internal static ILicencingViewModel Model { get; set; }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter yields no tooltip (null) when the value is null, is not a
            // LicenceEntry, or Model has not been set.
            ToolTip result = null;

            if (value == null)
            {
                result = null;
            }
            else
            {
                var entry = value as LicenceEntry;
                // Model is static and shared by every instance of this converter, so it must be
                // assigned before bindings evaluate or tooltips stay empty.
                if (Model != null && entry != null)
                {
                    var stackPanel = new StackPanel();
                    stackPanel.Orientation = Orientation.Vertical;
                    var textBlock = new TextBlock();
                    var text = Model.GetLocalizedLicenceDescription(entry.DetailDescription);

                    // These lines reword the negated "disable" option as a positive one in English
                    // and German, e.g. "disable … activated" becomes "… deactivated". The order is
                    // safe because the output of each line no longer contains the "disable" text,
                    // so a later line never flips it back. Matches must be exact, including CRLF
                    // and the five-space indent.
                    text = text.Replace("Disable Certificate check:\r\n     activated", "Certificate check:\r\n     deactivated");
                    text = text.Replace("Disable Certificate check:\r\n     deactivated", "Certificate check:\r\n     activated");
                    text = text.Replace("Zertifikatsprüfung deaktivieren:\r\n     aktiviert", "Zertifikatsprüfung:\r\n     deaktiviert");
                    text = text.Replace("Zertifikatsprüfung deaktivieren:\r\n     deaktiviert", "Zertifikatsprüfung:\r\n     aktiviert");

                    textBlock.Text = text;
                    stackPanel.Children.Add(textBlock);
                    result = new ToolTip();
                    result.Content = stackPanel;
                }
            }

            return result;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetTypes">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion is one-way; converting back always yields null.
            return null;
        }
    }
}
