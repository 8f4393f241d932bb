/*
 * Shared base for the licencing pages: it holds the view model each page works with and a
 * ChangeViewContext event through which a page asks its host to switch pages.
 */
using System;
using System.Windows.Controls;

using LORRIVEX.Framework.UI.ViewModels.Licencing.Interfaces;
using LORRIVEX.Framework.UI.ViewModels.Licencing;

namespace LORRIVEX.Framework.UI.WPF.Licencing
{
    internal class PageControlBase : UserControl
    {
        protected ILicencingViewModel Model { get; private set; }

        internal event EventHandler<ViewContext> ChangeViewContext;

        internal PageControlBase()
        {
        }

        internal PageControlBase(ILicencingViewModel model)
        {
            Model = model;
        }

        protected void OnChangeViewContext(ViewContext context)
        {
            // With no subscriber attached, the switch request is silently dropped.
            ChangeViewContext?.Invoke(this, context);
        }

        internal virtual void InitializeUI()
        {
        }
    }
}
