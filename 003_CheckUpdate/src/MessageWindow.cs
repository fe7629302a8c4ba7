/*
 * Provides a modal message box built as a WPF window. It holds a title, text, an icon chosen from
 * the image kind, and either OK/Cancel or Yes/No buttons. ShowWind fills the controls and blocks
 * in ShowDialog. The button handlers store the choice in result and close the window, and callers
 * read result afterwards.
 */
using System;
using System.Windows.Media.Imaging;

namespace CheckUpdate
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Starts as Cancel so that closing by Escape or the title bar reads as declined; YesNo
        /// sets it to No for the same reason.
        /// </summary>
        public MessageBoxResult result = MessageBoxResult.Cancel;
        /// <summary>
        /// Kept from ShowWind so the click handlers can map each button to the right result.
        /// </summary>
        private MessageBoxButton option = MessageBoxButton.OKCancel;

        public MessageWindow()
        {
            this.InitializeComponent();
            this.KeyDown += new KeyEventHandler(MessageWindow_KeyDown);
        }

        /// <summary>
        /// A message shown over owner (DNA.exe's dialogs).
        /// </summary>
        public MessageWindow(Window owner)
            : this()
        {
            this.Owner = owner;
        }

        private void MessageWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        public void ShowWind(string desc, string title, MessageBoxButton btnoption, MessageBoxImage image)
        {
            base.Title = title;
            this.tbDesc.Text = desc;
            // Info.png is the default, so Question, Information and any unlisted kind share it.
            // Hand gives Error.png and Exclamation gives Alarm.png, and in the enum Error and
            // Warning share those two values.
            string uriString = "Images/msg/Info.png";
            if (image == MessageBoxImage.Question)
            {
                uriString = "Images/msg/Info.png";
            }
            else if (image == MessageBoxImage.Hand)
            {
                uriString = "Images/msg/Error.png";
            }
            else if (image == MessageBoxImage.Exclamation)
            {
                uriString = "Images/msg/Alarm.png";
            }
            this.img.Source = new BitmapImage(new Uri(uriString, UriKind.Relative));
            this.option = btnoption;
            // Only OK hides Cancel and only YesNo swaps in the Yes/No labels, so YesNoCancel keeps
            // the default buttons and labels.
            if (btnoption == MessageBoxButton.OK)
            {
                this.btnCancel.Visibility = Visibility.Collapsed;
            }
            else if (btnoption == MessageBoxButton.YesNo)
            {
                this.btnOK.Content = Application.Current.FindResource("Message_Yes");
                this.btnCancel.Content = Application.Current.FindResource("Message_No");
                this.result = MessageBoxResult.No;
            }
            base.ShowDialog();
        }

        /// <summary>
        /// YesNo and YesNoCancel give No, and OKCancel gives Cancel. For OK the result is left
        /// unchanged, though that button is collapsed in that case.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if ((this.option == MessageBoxButton.YesNo) || (this.option == MessageBoxButton.YesNoCancel))
            {
                this.result = MessageBoxResult.No;
            }
            else if (this.option == MessageBoxButton.OKCancel)
            {
                this.result = MessageBoxResult.Cancel;
            }
            base.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // OK and OKCancel give OK, while YesNo and YesNoCancel give Yes.
            if ((this.option == MessageBoxButton.OKCancel) || (this.option == MessageBoxButton.OK))
            {
                this.result = MessageBoxResult.OK;
            }
            else if ((this.option == MessageBoxButton.YesNo) || (this.option == MessageBoxButton.YesNoCancel))
            {
                this.result = MessageBoxResult.Yes;
            }
            base.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Removes the Escape handler added in the constructor once the window starts closing.
            this.KeyDown -= new KeyEventHandler(MessageWindow_KeyDown);
        }
    }
}
