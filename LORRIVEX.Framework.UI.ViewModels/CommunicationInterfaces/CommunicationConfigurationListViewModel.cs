namespace LORRIVEX.Framework.UI.ViewModels.CommunicationInterfaces
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Text.Json;

    /// <summary>
    /// The communication configurations of a file: the list, the selected one, and saving.
    /// </summary>
    public class CommunicationConfigurationListViewModel : INotifyPropertyChanged
    {
        private readonly string _path;
        private readonly List<CommunicationConfiguration> _stored;
        private CommunicationConfiguration _selectedConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationConfigurationListViewModel"/> class.
        /// </summary>
        /// <param name="path">The file of the configurations.</param>
        public CommunicationConfigurationListViewModel(string path)
        {
            _path = path;
            _stored = File.Exists(path) ? JsonSerializer.Deserialize<List<CommunicationConfiguration>>(File.ReadAllText(path)) : new List<CommunicationConfiguration>();
            Configurations = new ObservableCollection<CommunicationConfiguration>(_stored.Select(x => x.Copy()));
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the configurations.
        /// </summary>
        public ObservableCollection<CommunicationConfiguration> Configurations { get; }

        /// <summary>
        /// Gets or sets the selected configuration.
        /// </summary>
        public CommunicationConfiguration SelectedConfiguration
        {
            get
            {
                return _selectedConfiguration;
            }

            set
            {
                _selectedConfiguration = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedConfiguration)));
            }
        }

        /// <summary>
        /// Gets a value indicating whether any configuration differs from what is stored.
        /// </summary>
        public bool IsModified => Configurations.Where((x, i) => !x.Equals(_stored[i])).Any();

        /// <summary>
        /// Stores one configuration.
        /// </summary>
        public void Save(CommunicationConfiguration configuration)
        {
            _stored[Configurations.IndexOf(configuration)] = configuration.Copy();
            Write();
        }

        /// <summary>
        /// Puts back the stored values of one configuration.
        /// </summary>
        public void Cancel(CommunicationConfiguration configuration)
        {
            configuration.CopyFrom(_stored[Configurations.IndexOf(configuration)]);
        }

        /// <summary>
        /// Stores all configurations.
        /// </summary>
        public void SaveAll()
        {
            for (var i = 0; i < Configurations.Count; i++)
            {
                _stored[i] = Configurations[i].Copy();
            }

            Write();
        }

        private void Write()
        {
            File.WriteAllText(_path, JsonSerializer.Serialize(_stored, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    /// <summary>
    /// A communication configuration.
    /// </summary>
    public class CommunicationConfiguration : INotifyPropertyChanged
    {
        private string _name;
        private bool _enabled;
        private string _address;
        private int _port;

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
        /// Gets or sets a value indicating whether the interface is used.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Enabled))); }
        }

        /// <summary>
        /// Gets or sets the host address.
        /// </summary>
        public string Address
        {
            get { return _address; }
            set { _address = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Address))); }
        }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        public int Port
        {
            get { return _port; }
            set { _port = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Port))); }
        }

        /// <summary>
        /// Tells whether the other configuration has the same values.
        /// </summary>
        public bool Equals(CommunicationConfiguration other)
        {
            return other != null && Name == other.Name && Enabled == other.Enabled && Address == other.Address && Port == other.Port;
        }

        internal CommunicationConfiguration Copy()
        {
            return new CommunicationConfiguration { Name = Name, Enabled = Enabled, Address = Address, Port = Port };
        }

        internal void CopyFrom(CommunicationConfiguration other)
        {
            Name = other.Name;
            Enabled = other.Enabled;
            Address = other.Address;
            Port = other.Port;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
