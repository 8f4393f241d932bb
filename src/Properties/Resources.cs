namespace LORRIVEX.Framework.UI.WPF.Properties
{
    using System.Drawing;

    /// <summary>
    /// The images the log viewer shows on its tabs (blank placeholders).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap critical_16x16 => Load("critical_16x16");

        internal static Bitmap error_16x16 => Load("error_16x16");

        internal static Bitmap warning_16x16 => Load("warning_16x16");

        private static Bitmap Load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("LORRIVEX.Framework.UI.WPF.Properties." + name + ".png"));
        }
    }
}
