/*
 * Mirrors a PasswordBox's text into the attached Password property and back, so the text can take
 * part in a two-way binding. Setting Attach to true subscribes the box's PasswordChanged, whose
 * handler copies the text into Password. A new Password from the binding flows back through
 * OnPasswordChanged, which writes the box only when the text differs.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoNor.DNA.CustomCtl
{
    /// <summary>
    /// Lets a PasswordBox bind its password, which is no dependency property:
    /// ctl:PasswordHelper.Attach="True" ctl:PasswordHelper.Password="{Binding Password}".
    /// </summary>
    public static class PasswordHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordHelper),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordHelper),
            new PropertyMetadata(false, OnAttachChanged));

        public static string GetPassword(DependencyObject d)
        {
            return (string)d.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject d, string value)
        {
            d.SetValue(PasswordProperty, value);
        }

        public static bool GetAttach(DependencyObject d)
        {
            return (bool)d.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject d, bool value)
        {
            d.SetValue(AttachProperty, value);
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = (PasswordBox)d;
            // Removing the handler first means setting Attach to true twice still leaves one
            // handler, and setting it to false leaves none.
            box.PasswordChanged -= Box_PasswordChanged;
            if ((bool)e.NewValue)
                box.PasswordChanged += Box_PasswordChanged;
        }

        /// <summary>
        /// A new value from the source goes into the box, unless the box itself sent it.
        /// </summary>
        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = (PasswordBox)d;
            string value = (string)e.NewValue ?? string.Empty;
            // This comparison ends the round trip: text typed in the box reaches Password through
            // Box_PasswordChanged, and this handler then finds it equal and leaves the box alone.
            if (box.Password != value)
                box.Password = value;
        }

        private static void Box_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox box = (PasswordBox)sender;
            SetPassword(box, box.Password);
        }
    }
}
