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

        /// <summary>
        /// Gets the base licence key, null without a licence.
        /// </summary>
        string BaseLicenceKey { get; }

        /// <summary>
        /// Gets the ID of this machine.
        /// </summary>
        string HardwareId { get; }

        /// <summary>
        /// Gets a value indicating whether the product description file is there.
        /// </summary>
        bool ProductDescriptionFileAvailable { get; }

        /// <summary>
        /// Gets the state of the validity period.
        /// </summary>
        string StatusMessage { get; }

        /// <summary>
        /// Gets the end of the validity period as text.
        /// </summary>
        string StatusMaxValueLabel { get; }

        /// <summary>
        /// Gets the length of the validity period in days.
        /// </summary>
        int StatusMaxValue { get; }

        /// <summary>
        /// Gets the days left.
        /// </summary>
        int StatusValue { get; }

        /// <summary>
        /// Gets or sets the page shown; setting it raises ViewContextChanged.
        /// </summary>
        ViewContext CurrentViewContext { get; set; }

        /// <summary>
        /// Sends the activation code with the base key and the hardware ID.
        /// </summary>
        void ActivateLicence(string activationCode);

        /// <summary>
        /// Sends each key of the text, one a line.
        /// </summary>
        void AddLicenceKeysFromString(string keys);

        /// <summary>
        /// Sends each key of an XML licence file.
        /// </summary>
        void AddLicenceKeysFromFile(string path);

        /// <summary>
        /// Reads the licence state again and returns to the overview.
        /// </summary>
        void ReloadLicence();

        /// <summary>
        /// Gets copies of the licence entries.
        /// </summary>
        List<LicenceEntry> GetLicenceEntries();

        /// <summary>
        /// Gets a description in the UI language, or the key when unknown.
        /// </summary>
        string GetLocalizedLicenceDescription(string key);

        /// <summary>
        /// Gets the overview: product, licence state, hardware ID and entries.
        /// </summary>
        string GetLicenceOverviewText();

        /// <summary>
        /// Gets the activations.
        /// </summary>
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
        /// <summary>
        /// Gets or sets the kind of message.
        /// </summary>
        public MessageHandlingType MessageType { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the answer: true for OK or Yes.
        /// </summary>
        public bool Response { get; set; }
    }
}
