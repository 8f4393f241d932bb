/*
 * Shows licence data and a status progress bar for the licence view, and loads an optional picture
 * from disk. LicenceView creates this control with the licencing view model, which becomes its
 * DataContext, and calls InitializeUI each time the page is shown, so all fields are refreshed
 * from the model then. The Loaded handler reads the picture on its own and logs any failure.
 */
using LORRIVEX.Framework.UI.ViewModels.Licencing.Interfaces;
using LORRIVEX.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LORRIVEX.Framework.UI.WPF.Licencing
{
    /// <summary>
    /// Interaction logic for LicenceOverviewCtrl.xaml
    /// </summary>
    internal partial class LicenceOverviewCtrl : PageControlBase
    {
        #region Constructors

        /// <summary>
        /// Builds the control without a model, so DataContext stays unset.
        /// </summary>
        public LicenceOverviewCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The model goes to the base class and also becomes the DataContext, so XAML bindings
        /// resolve against it.
        /// </summary>
        internal LicenceOverviewCtrl(ILicencingViewModel model)
            :
            base(model)
        {
            InitializeComponent();
            this.DataContext = model;
        }


        #endregion



        #region Non Public Methods

        /// <summary>
        /// Copies the current overview text and status values from Model into the controls;
        /// LicenceView calls this on every switch to the overview page.
        /// </summary>
        internal override void InitializeUI()
        {
            uiLicenceDataDisplay.Text = Model.GetLicenceOverviewText();
            uiProgress.Text = Model.StatusMessage;
            uiTotalTime.Text = Model.StatusMaxValueLabel;
            uiProgressBar.Maximum = Model.StatusMaxValue;
            uiProgressBar.EditValue = Model.StatusValue;

            // A status value of 0 is shown as 1 on the bar.
            if ((int)uiProgressBar.EditValue == 0)
            {
                uiProgressBar.EditValue = 1;
            }

            // Puts the caret at the start with nothing selected.
            uiLicenceDataDisplay.Select(0, 0);

        }

        #endregion

        #region Event handler

        /// <summary>
        /// Loads the picture from a file in the working directory, if one exists; errors are logged
        /// and the control stays usable.
        /// </summary>
        private void PageControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            BitmapImage image = new BitmapImage();
            MemoryStream m_memoryStream = new MemoryStream();
            try
            {
                if (File.Exists("lorrivex.utils"))
                {
                    using (Stream fileStream = File.OpenRead("lorrivex.utils"))
                    {
                        fileStream.Position = 0;
                        // The image reads from this in-memory copy, not from the file stream,
                        // which is closed when the using block ends.
                        fileStream.CopyTo(m_memoryStream);

                        image.BeginInit();
                        image.StreamSource = m_memoryStream;
                        image.EndInit();
                        uiImage.Stretch = Stretch.Fill;
                        uiImage.Source = image;
                    }
                }
                else
                {
                    // Hidden still keeps the image's layout space, unlike Collapsed.
                    uiImage.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogError("", ex);
            }
        }

        #endregion


    }
}
