namespace LORRIVEX.Framework.UI.WPF.Converters
{
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// Reads the display names of properties.
    /// </summary>
    public static class PropertyInfoExtensions
    {
        /// <summary>
        /// Tells whether the property has a DisplayNameAttribute.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns>True when it has one.</returns>
        public static bool HasDisplayName(this PropertyInfo property)
        {
            return property.GetCustomAttribute<DisplayNameAttribute>() != null;
        }

        /// <summary>
        /// Gets the property's display name, or its name without a DisplayNameAttribute.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns>The display name.</returns>
        public static string GetDisplayName(this PropertyInfo property)
        {
            return property.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? property.Name;
        }
    }
}
