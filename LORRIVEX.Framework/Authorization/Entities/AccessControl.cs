namespace LORRIVEX.Framework.Authorization.Entities
{
    using System;

    /// <summary>
    /// The access flags a role or a user holds on a permission.
    /// </summary>
    [Flags]
    public enum AccessControl
    {
        None = 0,
        Create = 1,
        Read = 2,
        Update = 4,
        Delete = 8,
        Execute = 16,
        Grant = 32
    }
}
