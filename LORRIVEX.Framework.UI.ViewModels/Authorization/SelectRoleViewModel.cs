namespace LORRIVEX.Framework.UI.ViewModels.Authorization
{
    using System.Collections.Generic;
    using LORRIVEX.Framework.Authorization.Entities;
    using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;

    /// <summary>
    /// Picks one of the given roles.
    /// </summary>
    public class SelectRoleViewModel : ISelectRoleViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectRoleViewModel"/> class.
        /// </summary>
        /// <param name="roles">The roles to pick from.</param>
        public SelectRoleViewModel(IList<Role> roles)
        {
            Roles = roles;
        }

        /// <inheritdoc />
        public IList<Role> Roles { get; }

        /// <inheritdoc />
        public Role SelectedRole { get; set; }
    }
}
