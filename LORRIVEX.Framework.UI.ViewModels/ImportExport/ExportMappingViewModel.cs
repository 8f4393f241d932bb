namespace LORRIVEX.Framework.UI.ViewModels.ImportExport
{
    /// <summary>
    /// A field and the header it is exported under.
    /// </summary>
    public class ExportMappingViewModel
    {
        /// <summary>
        /// Gets or sets the field.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        public string Header { get; set; }
    }
}
