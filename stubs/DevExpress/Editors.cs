// Stand-in for the DevExpress WPF editors (not the real library): only the types and members
// LORRIVEX.Framework.UI.WPF uses. Each editor derives from the nearest WPF control and maps
// EditValue onto that control's value.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevExpress.XtraEditors.DXErrorProvider
{
    /// <summary>
    /// Kind of a validation error.
    /// </summary>
    public enum ErrorType
    {
        None,
        Default,
        Information,
        Warning,
        Critical
    }
}

namespace DevExpress.Xpf.Editors.Validation
{
    /// <summary>
    /// A validation error shown on an editor.
    /// </summary>
    public class BaseValidationError
    {
        public BaseValidationError(object errorContent)
        {
            ErrorContent = errorContent;
        }

        public object ErrorContent { get; }
    }
}

namespace DevExpress.Xpf.Editors.Helpers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Documents;
    using System.Windows.Media;
    using DevExpress.Xpf.Editors.Validation;

    /// <summary>
    /// Sets the validation error of any element; the error's content becomes its tool tip and a
    /// red border marks the element until the error is cleared.
    /// </summary>
    public static class BaseEditHelper
    {
        public static readonly DependencyProperty ValidationErrorProperty =
            DependencyProperty.RegisterAttached("ValidationError", typeof(BaseValidationError), typeof(BaseEditHelper),
                new PropertyMetadata(null, OnValidationErrorChanged));

        public static void SetValidationError(DependencyObject element, BaseValidationError error)
        {
            element.SetValue(ValidationErrorProperty, error);
        }

        public static BaseValidationError GetValidationError(DependencyObject element)
        {
            return (BaseValidationError)element.GetValue(ValidationErrorProperty);
        }

        private static void OnValidationErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            var layer = element == null ? null : AdornerLayer.GetAdornerLayer(element);
            element?.SetValue(FrameworkElement.ToolTipProperty, (e.NewValue as BaseValidationError)?.ErrorContent);
            foreach (var adorner in layer?.GetAdorners(element)?.OfType<ErrorBorder>().ToList() ?? new List<ErrorBorder>())
            {
                layer.Remove(adorner);
            }

            if (layer != null && e.NewValue != null)
            {
                // An error shows here as a red border plus a tool tip. DevExpress editors show an
                // error icon inside the editor instead.
                layer.Add(new ErrorBorder(element));
            }
        }

        /// <summary>
        /// The red border around an element with an error.
        /// </summary>
        private class ErrorBorder : Adorner
        {
            public ErrorBorder(UIElement element)
                : base(element)
            {
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                drawingContext.DrawRectangle(null, new Pen(Brushes.Red, 1), new Rect(AdornedElement.RenderSize));
            }
        }
    }
}

namespace DevExpress.Xpf.Editors
{
    using DevExpress.Xpf.Editors.Helpers;
    using DevExpress.Xpf.Editors.Validation;
    using DevExpress.XtraEditors.DXErrorProvider;

    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    public class EditValueChangingEventArgs : EditValueChangedEventArgs
    {
        public EditValueChangingEventArgs(object oldValue, object newValue)
            : base(oldValue, newValue)
        {
        }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public delegate void EditValueChangingEventHandler(object sender, EditValueChangingEventArgs e);

    public class ValidationEventArgs : EventArgs
    {
        public ValidationEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public bool IsValid { get; set; } = true;

        public ErrorType ErrorType { get; set; }

        public object ErrorContent { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);

    /// <summary>
    /// An editor whose value changes raise EditValueChanging and EditValueChanged.
    /// </summary>
    internal interface IEditValueOwner
    {
        void OnEditValueChanged(object oldValue, object newValue);
    }

    /// <summary>
    /// The editor a grid cell opens; it holds the EditValue every editor shares.
    /// </summary>
    public class BaseEdit : ContentControl, IEditValueOwner
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValuePropertyChanged));

        public event EditValueChangedEventHandler EditValueChanged;

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        internal static FrameworkPropertyMetadata Metadata()
        {
            return new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValuePropertyChanged);
        }

        private static void OnEditValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IEditValueOwner)d).OnEditValueChanged(e.OldValue, e.NewValue);
        }

        void IEditValueOwner.OnEditValueChanged(object oldValue, object newValue)
        {
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(oldValue, newValue));
        }
    }

    /// <summary>
    /// Text editor on a TextBox: EditValue is the text.
    /// </summary>
    public class TextEdit : TextBox, IEditValueOwner
    {
        public static readonly DependencyProperty EditValueProperty = BaseEdit.EditValueProperty.AddOwner(typeof(TextEdit), BaseEdit.Metadata());

        private bool _syncing;

        public TextEdit()
        {
            TextChanged += (s, e) => Sync(() => EditValue = Text);
        }

        public event EditValueChangingEventHandler EditValueChanging;

        public event EditValueChangedEventHandler EditValueChanged;

        public event ValidationEventHandler Validate;

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        /// <summary>
        /// Shows the validation error of the current value at once.
        /// </summary>
        public bool ShowError { get; set; }

        /// <summary>
        /// Validates the current value and tells whether it is invalid.
        /// </summary>
        public bool HasValidationError
        {
            get
            {
                // Reading this property runs the Validate handlers and replaces the shown error.
                // In DevExpress, HasValidationError only reports the current error and does not
                // validate.
                DoValidate();
                return BaseEditHelper.GetValidationError(this) != null;
            }
        }

        void IEditValueOwner.OnEditValueChanged(object oldValue, object newValue)
        {
            // This is raised after EditValue has already changed, and nothing can stop the change.
            // In DevExpress, EditValueChanging comes before the change, and setting IsCancel on
            // its arguments keeps the old value.
            EditValueChanging?.Invoke(this, new EditValueChangingEventArgs(oldValue, newValue));
            Sync(() => Text = Convert.ToString(newValue));
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(oldValue, newValue));
            if (ShowError)
            {
                DoValidate();
            }
        }

        private void Sync(Action action)
        {
            if (!_syncing)
            {
                _syncing = true;
                try
                {
                    action();
                }
                finally
                {
                    _syncing = false;
                }
            }
        }

        private void DoValidate()
        {
            if (Validate != null)
            {
                var args = new ValidationEventArgs(EditValue);
                Validate(this, args);
                // Only ErrorContent reaches the error, and the handlers' ErrorType and Handled are
                // ignored here. DevExpress keeps the error type and shows it on the editor as an
                // icon.
                BaseEditHelper.SetValidationError(this, args.IsValid ? null : new BaseValidationError(args.ErrorContent));
            }
        }
    }

    /// <summary>
    /// Numeric editor: a text editor whose value the binding converts.
    /// </summary>
    public class SpinEdit : TextEdit
    {
    }

    /// <summary>
    /// Password editor: a PasswordBox whose password is the EditValue.
    /// </summary>
    public class PasswordBoxEdit : BaseEdit
    {
        private readonly PasswordBox _box = new PasswordBox();

        public PasswordBoxEdit()
        {
            Content = _box;
            _box.PasswordChanged += (s, e) =>
            {
                if (!Equals(EditValue, _box.Password))
                {
                    EditValue = _box.Password;
                }
            };
            EditValueChanged += (s, e) =>
            {
                if (_box.Password != Convert.ToString(e.NewValue))
                {
                    _box.Password = Convert.ToString(e.NewValue);
                }
            };
        }
    }

    /// <summary>
    /// Combo box editor: EditValue is the selected value (the item itself without ValueMember).
    /// </summary>
    public class ComboBoxEdit : ComboBox, IEditValueOwner
    {
        public static readonly DependencyProperty EditValueProperty = BaseEdit.EditValueProperty.AddOwner(typeof(ComboBoxEdit), BaseEdit.Metadata());

        public event EditValueChangedEventHandler EditValueChanged;

        public event RoutedEventHandler SelectedIndexChanged;

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public string DisplayMember
        {
            get { return DisplayMemberPath; }
            set { DisplayMemberPath = value; }
        }

        public string ValueMember
        {
            get { return SelectedValuePath; }
            set { SelectedValuePath = value; }
        }

        public bool IsTextEditable
        {
            get { return IsEditable; }
            set { IsEditable = value; }
        }

        void IEditValueOwner.OnEditValueChanged(object oldValue, object newValue)
        {
            if (!Equals(SelectedValue, newValue))
            {
                SelectedValue = newValue;
            }

            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(oldValue, newValue));
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            EditValue = SelectedValue;
            SelectedIndexChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Check box editor: EditValue is IsChecked.
    /// </summary>
    public class CheckEdit : CheckBox, IEditValueOwner
    {
        public static readonly DependencyProperty EditValueProperty = BaseEdit.EditValueProperty.AddOwner(typeof(CheckEdit), BaseEdit.Metadata());

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        void IEditValueOwner.OnEditValueChanged(object oldValue, object newValue)
        {
            IsChecked = newValue as bool?;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            EditValue = true;
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            EditValue = false;
        }
    }

    /// <summary>
    /// Image editor: an Image.
    /// </summary>
    public class ImageEdit : Image
    {
        /// <summary>
        /// ShowMenu and ShowBorder are only stored and change nothing here. In DevExpress, ShowMenu
        /// shows the image editor's menu and ShowBorder draws its border.
        /// </summary>
        public bool ShowMenu { get; set; }

        public bool ShowBorder { get; set; }
    }

    /// <summary>
    /// Marquee look of a progress bar.
    /// </summary>
    public class ProgressBarMarqueeStyleSettings
    {
    }

    /// <summary>
    /// Progress bar editor: EditValue is the bar's value; marquee settings make it indeterminate.
    /// </summary>
    public class ProgressBarEdit : ProgressBar, IEditValueOwner
    {
        public static readonly DependencyProperty EditValueProperty = BaseEdit.EditValueProperty.AddOwner(typeof(ProgressBarEdit), BaseEdit.Metadata());

        private ProgressBarMarqueeStyleSettings _styleSettings;

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public ProgressBarMarqueeStyleSettings StyleSettings
        {
            get
            {
                return _styleSettings;
            }

            set
            {
                _styleSettings = value;
                IsIndeterminate = value != null;
            }
        }

        void IEditValueOwner.OnEditValueChanged(object oldValue, object newValue)
        {
            Value = Convert.ToDouble(newValue);
        }
    }
}
