namespace LORRIVEX.Framework.UI.ViewModels.Diagnostics.Helpers
{
    /// <summary>
    /// The conversions of a message.
    /// </summary>
    public enum ConversionType
    {
        Unzip,
        Deserialize
    }
}
