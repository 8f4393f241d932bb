using System;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Editors.Validation;
using LORRIVEX.Logging;
using LORRIVEX.Framework.UI.ViewModels.Authorization.Interfaces;

namespace LORRIVEX.Framework.UI.WPF.Authorization
{
	/// <summary>
	/// Interaction logic for ExternAuthSettingsControl.xaml
	/// </summary>
	public partial class ExternAuthSettingsControl
	{
        /// <summary>
        /// Gibt den Diaolg-Status zurueck.
        /// </summary>
        public bool? DialogResult { get; protected set; }
        /// <summary>
        /// Gibt das ViewModel zurueck.
        /// </summary>
        protected IExternAuthSettingsViewModel Model { get; private set; }

        public event EventHandler EditorCloseRequested;

        /// <summary>
        /// Initialisiert die Instanz.
        /// </summary>
        /// <param name="model">ViewModel des Benutzerkontos.</param>
        public ExternAuthSettingsControl( IExternAuthSettingsViewModel model )
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            InitializeComponent();

            Model = model;
            // The XAML bindings resolve against the model, e.g. Configuration.Domain.
            this.DataContext = Model;
        }

        /// <summary>
        /// Triggers the EditorCloseRequested event.
        /// </summary>
        protected virtual void OnEditorCloseRequested()
        {
            // With no subscribers the event is null, so the panel does not close.
            if (EditorCloseRequested != null)
            {
                EditorCloseRequested(this, EventArgs.Empty);
            }
        }

        #region Button_Click

        /// <summary>
        /// Test die Verbindung
        /// </summary>
        /// <param name="sender">The object triggering the event.</param>
        /// <param name="e">Additional information regarding the event.</param>        
        private void TestConnection(object sender, RoutedEventArgs e)
        {
            //Mauszeiger als Rad darstellen
            Cursor = System.Windows.Input.Cursors.Wait;
            // The finally block resets the cursor even if the test throws. The exception still
            // propagates.
            try
            {                
                Model.TestConnection();
            }
            finally
            {                
                //Mauszeiger auf standart zuruecksetzten
                Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        #endregion Button_Click

        #region MainBarItem_Click

        /// <summary>
        /// Event Handler for the Save and Cancel Buttons clicked event
        /// </summary>
        /// <param name="sender">The object triggering the event.</param>
        /// <param name="e">Additional information regarding the event.</param>
        private void MainBarItem_Click(object sender, ItemClickEventArgs e)
        {
            // The branch is chosen by the item's x:Name, so renaming an item in the XAML silently
            // disables its action.
            switch ((sender as BarButtonItem).Name)
            {
                case "mniSaveConfiguration":
                    // Save only runs once the input is valid. The panel closes only if Save also
                    // returns true, so a failed save leaves it open.
                    if (UserInputValid() && Model.Save())
                    {
                        // Set before the event is raised so that handlers can read the outcome.
                        DialogResult = true;
                        OnEditorCloseRequested();
                    }
                    break;

                case "mniCancelConfiguration":
                    DialogResult = false;
                    OnEditorCloseRequested();
                    break;
            }
        }

        /// <summary>
        /// Überprüft die Benutzereingaben.
        /// </summary>
        /// <returns>True - wenn alles in Ordnung ist, false andernfalls.</returns>
        private bool UserInputValid()
        {
            bool inputValid = true;
            try
            {
                // Clear the error left by an earlier attempt first, so a corrected domain no
                // longer shows as invalid.
                BaseEditHelper.SetValidationError(uiDomain, null);                            

                System.Collections.Generic.IList<LORRIVEX.Framework.Authorization.UI.ViewModels.Helper.ValidationError> validationErrors;

                if (!Model.Validate(out validationErrors))
                {
                    if (validationErrors != null)
                    {
                        foreach (LORRIVEX.Framework.Authorization.UI.ViewModels.Helper.ValidationError validationError in validationErrors)
                        {
                                // Only errors for "Domain" are shown on an editor. Other errors
                                // are not displayed, but they still block saving.
                                switch (validationError.InvalidValue)
                                {
                                    case "Domain":
                                        BaseEditHelper.SetValidationError(uiDomain, new DevExpress.Xpf.Editors.Validation.BaseValidationError(validationError.ErrorDescription));
                                        break;                               
                                }
                            
                        }
                    }
                    inputValid = false;
                }
            }
            catch (Exception exception)
            {
                ApplicationLogger.LogError("", exception);
                inputValid = false;
            }

            return inputValid;
        }     
        #endregion MainBarItem_Click

        #region TakeDistinguisedName

        /// <summary>
        /// Übernimmt den ausgewählten Eintrag als DN
        /// </summary>
        /// <param name="sender">The object triggering the event.</param>
        /// <param name="e">Additional information regarding the event.</param>
        private void TakeDistinguisedName(object sender, ItemClickEventArgs e)
        {
            // Without a selected group the button does nothing.
            if (Model.SelectedGroup != null)
            {
                Model.Configuration.Container = Model.SelectedGroup.DistinguishedName;
            }
        }        

        #endregion TakeDistinguisedName
    }
}
