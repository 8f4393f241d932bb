namespace LORRIVEX.Framework.UI.ViewModels.CommunicationInterfaces
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// The communication configurations of a file: the list, the selected one, and saving.
    /// </summary>
    public class CommunicationConfigurationListViewModel
    {
        /// <summary>
        /// Gets the configurations.
        /// </summary>
        public ObservableCollection<CommunicationConfiguration> Configurations { get; } = new ObservableCollection<CommunicationConfiguration>();

        /// <summary>
        /// Gets or sets the selected configuration.
        /// </summary>
        public CommunicationConfiguration SelectedConfiguration { get; set; }

        /// <summary>
        /// Gets a value indicating whether any configuration differs from what is stored.
        /// </summary>
        public bool IsModified => throw new NotImplementedException();

        /// <summary>
        /// Stores one configuration.
        /// </summary>
        public void Save(CommunicationConfiguration configuration)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Puts back the stored values of one configuration.
        /// </summary>
        public void Cancel(CommunicationConfiguration configuration)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stores all configurations.
        /// </summary>
        public void SaveAll()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A communication configuration.
    /// </summary>
    public class CommunicationConfiguration
    {
        public string Name { get; set; }

        public bool Enabled { get; set; }

        public string Address { get; set; }

        public int Port { get; set; }
    }
}
