namespace LORRIVEX.Framework.UI.ViewModels.Tasks
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Text.Json;
    using System.Threading.Tasks;

    /// <summary>
    /// The task settings of a file, and the editing of one task through a copy.
    /// </summary>
    public class TaskListViewModel : ITaskListViewModel, INotifyPropertyChanged
    {
        private readonly string _path;
        private TaskSettings _editedTask;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskListViewModel"/> class.
        /// </summary>
        /// <param name="path">The file of the task settings.</param>
        public TaskListViewModel(string path)
        {
            _path = path;
            Tasks = File.Exists(path) ? JsonSerializer.Deserialize<List<TaskSettings>>(File.ReadAllText(path)) : new List<TaskSettings>();
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the tasks.
        /// </summary>
        public List<TaskSettings> Tasks { get; }

        /// <summary>
        /// Gets or sets the selected task.
        /// </summary>
        public TaskSettings SelectedTask { get; set; }

        /// <summary>
        /// Gets the copy being edited, null when none is.
        /// </summary>
        public TaskSettings EditedTask
        {
            get
            {
                return _editedTask;
            }

            private set
            {
                _editedTask = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EditedTask)));
            }
        }

        /// <inheritdoc />
        public void Edit()
        {
            EditedTask = SelectedTask == null ? null : new TaskSettings { Name = SelectedTask.Name, Enabled = SelectedTask.Enabled, Interval = SelectedTask.Interval };
        }

        /// <inheritdoc />
        public async Task SaveAsync()
        {
            if (EditedTask != null && SelectedTask != null)
            {
                SelectedTask.Name = EditedTask.Name;
                SelectedTask.Enabled = EditedTask.Enabled;
                SelectedTask.Interval = EditedTask.Interval;
                var text = JsonSerializer.Serialize(Tasks, new JsonSerializerOptions { WriteIndented = true });
                await Task.Run(() => File.WriteAllText(_path, text)).ConfigureAwait(false);
                EditedTask = null;
            }
        }

        /// <inheritdoc />
        public void Cancel()
        {
            EditedTask = null;
        }
    }

    /// <summary>
    /// The settings of a task.
    /// </summary>
    public class TaskSettings : INotifyPropertyChanged
    {
        private string _name;
        private bool _enabled;
        private int _interval;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the task runs.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Enabled))); }
        }

        /// <summary>
        /// Gets or sets the interval in seconds.
        /// </summary>
        public int Interval
        {
            get { return _interval; }
            set { _interval = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Interval))); }
        }
    }
}
