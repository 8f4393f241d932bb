namespace LORRIVEX.Framework.UI.ViewModels.Licencing
{
    /// <summary>
    /// The pages of the licence view.
    /// </summary>
    public enum ViewContext
    {
        Overview,
        LicenceDetail,
        AddLicence,
        Activate
    }
}

namespace LORRIVEX.Framework.UI.ViewModels.Licencing.Interfaces
{
    using System;
    using System.Collections.Generic;
    using LORRIVEX.Framework.Licencing;
    using LORRIVEX.Framework.UI.Interfaces;

    /// <summary>
    /// The licence: its state, its keys and its activation.
    /// </summary>
    public interface ILicencingViewModel
    {
        /// <summary>
        /// Raised for each message to the user.
        /// </summary>
        event EventHandler<MessageHandlingEventArgs> MessageHandling;

        /// <summary>
        /// Raised when the page changes.
        /// </summary>
        event EventHandler<ViewContext> ViewContextChanged;

        string BaseLicenceKey { get; }

        string HardwareId { get; }

        bool ProductDescriptionFileAvailable { get; }

        string StatusMessage { get; }

        string StatusMaxValueLabel { get; }

        int StatusMaxValue { get; }

        int StatusValue { get; }

        ViewContext CurrentViewContext { get; set; }

        void ActivateLicence(string activationCode);

        void AddLicenceKeysFromString(string keys);

        void AddLicenceKeysFromFile(string path);

        void ReloadLicence();

        List<LicenceEntry> GetLicenceEntries();

        string GetLocalizedLicenceDescription(string key);

        string GetLicenceOverviewText();

        string[] GetActivations();
    }
}

namespace LORRIVEX.Framework.UI.Interfaces
{
    using System;

    /// <summary>
    /// The kinds of messages.
    /// </summary>
    public enum MessageHandlingType
    {
        Information,
        Question,
        Error
    }

    /// <summary>
    /// A message to the user and the answer.
    /// </summary>
    public class MessageHandlingEventArgs : EventArgs
    {
        public MessageHandlingType MessageType { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the answer: true for OK or Yes.
        /// </summary>
        public bool Response { get; set; }
    }
}
