/*
 * Holds the English texts the framework shows to users. Each one is a static read-only property
 * that returns a fixed literal, so a text can only be changed here. Names start with a prefix for
 * their area (authorization, licencing, notification, settings, global, interfaces, feedback,
 * diagnostics), followed by the subject. A few texts are composite format strings with a {0}
 * placeholder that a caller fills in with string.Format; the others are shown as they are.
 */
namespace LORRIVEX.Framework.Resources
{
    /// <summary>
    /// The texts the framework shows to the user (English).
    /// </summary>
    public static class LocalizableStrings
    {
        public static string authorization_login => "Log in";

        public static string authorization_cancellogin => "Do you really want to cancel the log-in?";

        public static string authorization_erroruserorpasswordinvalid => "The user name or the password is invalid.";

        public static string authorization_selectroleinfo => "Please select the role the users are moved to.";

        public static string authorization_nograntingpermission => "You may not grant any permission.";

        public static string authorization_applicationgeneral => "General";

        public static string authorization_roledeletecommit => "Do you really want to delete the role? Its users are moved to another role.";

        /// <summary>
        /// The system role is the role whose ParentRoleId is null, so its Level is 0.
        /// </summary>
        public static string authorization_rolecannotmovetosystemrole => "The users of this role cannot be moved to the system role, and there is no other role to move them to.";

        public static string authorization_rolecannotdeletesystemrole => "The system role cannot be deleted.";

        public static string authorization_roledeletefailure => "The role could not be deleted.";

        public static string authorization_userdeletecommit => "Do you really want to delete the user?";

        public static string authorization_usercannotdeletesystemuser => "The system user cannot be deleted.";

        public static string authorization_userdeletefailure => "The user could not be deleted.";

        public static string authorization_valuerequired => "A value is required.";

        public static string authorization_valuenotunique => "The value is already in use.";

        public static string authorization_valuenotpositive => "The value must be greater than zero.";

        public static string authorization_passwordsnotequal => "The passwords are not equal.";

        /// <summary>
        /// The rule matters because Role.Level and the capping of a role's flags by its parent both
        /// walk ParentRole recursively. A role that is its own ancestor would make them recurse
        /// until the stack overflows.
        /// </summary>
        public static string authorization_parentroleinvalid => "A role cannot be its own parent or the parent of its parent.";

        public static string authorization_valuetoolong => "The value is too long.";

        public static string authorization_connectionfailed => "The connection to the domain failed.";

        public static string licencing_product => "Product";

        public static string licencing_state => "Licence";

        public static string licencing_hardwareid => "Hardware ID";

        public static string licencing_notlicensed => "Not licensed";

        /// <summary>
        /// {0:d} formats a DateTime with the short date pattern of the culture used for formatting;
        /// under the invariant culture that is month/day/year.
        /// </summary>
        public static string licencing_validuntil => "Valid until {0:d}";

        /// <summary>
        /// {0} takes the count as it is passed; with 30 the text reads "30 days left".
        /// </summary>
        public static string licencing_daysleft => "{0} days left";

        /// <summary>
        /// {0} is placed after the colon and takes whatever text the caller passes, such as the
        /// reason the server gave.
        /// </summary>
        public static string licencing_keyrefused => "The licence key was refused: {0}";

        public static string licencing_activationrefused => "The activation was refused.";

        /// <summary>
        /// {0} is placed after the colon, as in licencing_keyrefused, and takes the text the caller
        /// passes.
        /// </summary>
        public static string licencing_filenotread => "The licence file could not be read: {0}";

        public static string notification_nolink => "The notification has no link.";

        public static string settings_restartnow => "The settings are saved. They take effect after a restart. Restart the application now?";

        public static string global_errorunexpected => "An unexpected error occurred.";

        public static string global_error => "Error";

        public static string global_information => "Information";

        public static string global_warning => "Warning";

        public static string global_question => "Question";

        public static string interfaces_unsavedchanges => "There are unsaved changes. Do you want to save them?";

        public static string feedback_sendsuccess => "Thank you! Your feedback has been sent.";

        public static string feedback_send => "Send feedback";

        public static string feedback_senderror => "Your feedback could not be sent.";

        public static string feedback_greeting => "We look forward to your feedback.";

        public static string feedback_greetingbug => "Please describe the error and how it happened.";

        public static string feedback_greetingnewfeature => "Please describe the feature you wish for.";

        public static string feedback_greetingsuggestion => "Please describe your suggestion.";

        public static string feedback_tomanymails => "You have already sent a lot of feedback. Thank you!";

        /// <summary>
        /// The minimum of 20 characters is fixed wording, not a placeholder, so this text does not
        /// follow any change to the length that is checked.
        /// </summary>
        public static string feedback_emptymessage => "Please enter a message of at least 20 characters.";

        public static string feedback_invalidemail => "Please enter a valid e-mail address.";

        public static string diagnostics_expertmodeerror => "The password is wrong.";

        public static string diagnostics_savetopackagemessage => "Include the temporary files in the package?";

        /// <summary>
        /// Yes means sending by mail and No means saving to a folder, as the text tells the user.
        /// </summary>
        public static string diagnostics_zipandsendmessage => "Send the package by mail (Yes) or save it to a folder (No)?";

        public static string diagnostics_zipandsenderror => "The package could not be sent. The folder with the package is opened instead.";

        public static string diagnostics_savetopackageerror => "The package could not be saved.";
    }
}
