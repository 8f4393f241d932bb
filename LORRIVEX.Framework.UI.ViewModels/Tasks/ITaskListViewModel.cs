namespace LORRIVEX.Framework.UI.ViewModels.Tasks
{
    using System.Threading.Tasks;

    /// <summary>
    /// The tasks and the editing of one.
    /// </summary>
    public interface ITaskListViewModel
    {
        /// <summary>
        /// Puts a copy of the selected task into the editor.
        /// </summary>
        void Edit();

        /// <summary>
        /// Stores the edited copy.
        /// </summary>
        Task SaveAsync();

        /// <summary>
        /// Drops the edited copy.
        /// </summary>
        void Cancel();
    }
}
