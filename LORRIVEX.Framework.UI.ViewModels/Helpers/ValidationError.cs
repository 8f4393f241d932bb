namespace LORRIVEX.Framework.Authorization.UI.ViewModels.Helper
{
    /// <summary>
    /// An invalid input: the property it concerns and why.
    /// </summary>
    public class ValidationError
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationError"/> class.
        /// </summary>
        /// <param name="invalidValue">The name of the invalid property.</param>
        /// <param name="errorDescription">The description.</param>
        public ValidationError(string invalidValue, string errorDescription)
        {
            InvalidValue = invalidValue;
            ErrorDescription = errorDescription;
        }

        /// <summary>
        /// Gets the name of the invalid property.
        /// </summary>
        public string InvalidValue { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string ErrorDescription { get; }
    }
}
