using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace WelneLia
{
    /// <summary>
    /// Interaction logic for CustomDialogue.xaml
    /// </summary>
    public partial class CustomDialogue : Window
    {
        public enum CDMessageBoxButtons
        {
            YesNo,
            YesNoCancel,
            OKCancel,
            OKClose,
            OK,
            Close
        }

        public enum CDMessageBoxResult
        {
            Yes,
            No,
            OK,
            Cancel,
            Close
        }

        public enum CDMessageBoxIcon
        {
            /// <summary>
            /// Being the first member, Information is the default value, so an unset icon still
            /// shows the information image; None must be chosen to show no icon.
            /// </summary>
            Information,
            Question,
            Error,
            Warning,
            None
        }

        public CustomDialogue()
        {
            InitializeComponent();
        }

        #region "Public Properties"

        /// <summary>
        /// Gets or Sets BoxTitle
        /// </summary>
        public string BoxTitle { get; set; }

        /// <summary>
        /// Gets or Sets BoxMessage
        /// </summary>
        public string BoxMessage { get; set; }
        
        /// <summary>
        /// Gets or Sets BoxResult
        /// </summary>
        public string BoxResult { get; set; }

        /// <summary>
        /// Gets or Sets BoxIcon
        /// </summary>
        public CDMessageBoxIcon BoxIcon { get; set; }

        /// <summary>
        /// Gets or Sets BoxButton
        /// </summary>
        public CDMessageBoxButtons BoxButton { get; set; }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// This method is use to Displays Custom Dialog
        /// </summary>
        /// <param name="Msg">Hold Dialog Message</param>
        /// <returns></returns>
        public CDMessageBoxResult Show(string Msg)
        {
            // BoxIcon is not set here, so the icon from a previous call on this instance stays; on
            // a new instance it is Information.
            BoxButton = CDMessageBoxButtons.OK;
            BoxTitle = string.Empty;
            BoxMessage = Msg;        
            
            // The controls must be filled before ShowDialog, which blocks until the window is
            // hidden.
            DialogueBuiltVisiablity();
            this.ShowDialog();
            
            return returnResult();
        }

        /// <summary>
        /// This method is use to Displays Custom Dialog
        /// </summary>
        /// <param name="Msg">Holds Dialog Message</param>
        /// <param name="title">Holds Dialog title</param>
        /// <returns></returns>
        public CDMessageBoxResult Show(string Msg, string title)
        {
            BoxButton = CDMessageBoxButtons.OK;
            BoxTitle = title;
            BoxMessage = Msg;            
            BoxIcon = CDMessageBoxIcon.None;

            
            DialogueBuiltVisiablity();
            this.ShowDialog();
            
            return returnResult();
        }

        /// <summary>
        /// This method is use to Displays Custom Dialog
        /// </summary>
        /// <param name="Msg">Holds Dialog Message</param>
        /// <param name="title">Holds Dialog title</param>
        /// <param name="btn">Holds Button type</param>
        /// <returns></returns>
        public CDMessageBoxResult Show(string Msg, string title, CDMessageBoxButtons btn)
        {
            BoxButton = btn;
            BoxTitle = title;
            BoxMessage = Msg;            
            BoxIcon = CDMessageBoxIcon.None;

            
            DialogueBuiltVisiablity();
            this.ShowDialog();
            
            return returnResult();
        }

        /// <summary>
        /// This method is use to Displays Custom Dialog
        /// </summary>
        /// <param name="Msg">Holds Dialog Message</param> 
        /// <param name="title">Holds Dialog title</param>
        /// <param name="btn">Holds Button type</param>
        /// <param name="Icn">Holds Icon set in dialog</param>
        /// <returns></returns>
        public CDMessageBoxResult Show(string Msg, string title, CDMessageBoxButtons btn, CDMessageBoxIcon Icn)
        {
            BoxButton = btn;
            BoxTitle = title;
            BoxMessage = Msg;            
            BoxIcon = Icn;

            
            DialogueBuiltVisiablity();
            this.ShowDialog();
            
            return returnResult();
        }

        private CDMessageBoxResult returnResult()
        {
            switch (BoxResult)
            {
                case "Yes":
                    return CDMessageBoxResult.Yes;
                case "No":
                    return CDMessageBoxResult.No;
                case "OK":
                    return CDMessageBoxResult.OK;

                case "Cancel":
                    return CDMessageBoxResult.Cancel;

                case "Close":
                    return CDMessageBoxResult.Close;

            }

            // A null or unmatched BoxResult maps to OK.
            return CDMessageBoxResult.OK;
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// This method Set the Visiablity of Buttons, messages and Icons
        /// </summary>
        private void DialogueBuiltVisiablity()
        {
            // A close without a button leaves BoxResult null, which maps to OK, and not the
            // answer from an earlier call on this instance.
            BoxResult = null;

            //Set Title, Message
            lblTitle.Content = BoxTitle;
            lblCDMessage.Text = BoxMessage;

            //Initial Hidding of buttons
            OK.Visibility = Close.Visibility = Yes.Visibility = No.Visibility = Cancel.Visibility = Visibility.Hidden;

            // Any value not listed here leaves every button hidden.
            switch (BoxButton)
            {
                case CDMessageBoxButtons.Close:
                    Close.Visibility = Visibility.Visible;
                    break;


                case CDMessageBoxButtons.OK:
                    OK.Visibility = Visibility.Visible;
                    break;

                case CDMessageBoxButtons.OKCancel:
                    OK.Visibility = Cancel.Visibility = Visibility.Visible;
                    break;
                case CDMessageBoxButtons.OKClose:
                    OK.Visibility = Close.Visibility = Visibility.Visible;
                    break;
                case CDMessageBoxButtons.YesNo:
                    Yes.Visibility = No.Visibility = Visibility.Visible;
                    break;
                case CDMessageBoxButtons.YesNoCancel:
                    Yes.Visibility = No.Visibility = Cancel.Visibility = Visibility.Visible;
                    break;
            }

            string uri = string.Empty;
            switch (BoxIcon)
            {
                case CDMessageBoxIcon.Error:
                    uri = "error_icon.png";
                    break;
                case CDMessageBoxIcon.Information:
                    uri = "information_icon.png";
                    break;
                case CDMessageBoxIcon.Question:
                    uri = "question_icon.png";
                    break;
                case CDMessageBoxIcon.Warning:
                    uri = "warning_icon.png";
                    break;

            }

            if (string.IsNullOrEmpty(uri))
            {
                // Hidden keeps the image column (32 px plus its 10 px margin), so the message
                // starts at the same place with or without an icon.
                imgCDImage.Visibility = Visibility.Hidden;
            }
            else
            {
                imgCDImage.Visibility = Visibility.Visible;
                BitmapImage image = new BitmapImage();
                // UriSource has to be set between BeginInit and EndInit; loading starts at
                // EndInit.
                image.BeginInit();
                // The images must be built as resources into this assembly under Resources; the
                // assembly name is read at run time, so renaming the assembly needs no change
                // here.
                String uriS = "pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/" + uri;
                image.UriSource = new Uri(uriS);
                image.EndInit();

                imgCDImage.Source = image;
            }

        }

        #endregion

        #region "Events"

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;            
            // The button's x:Name becomes the result, so the XAML names must stay "Yes", "No",
            // "OK", "Cancel" and "Close" to match the cases in returnResult.
            BoxResult = btn.Name;
            this.Close();
        }

        /// <summary>
        /// Handle Closing Event (X) button at top right corner.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close and hiding instead keeps this instance alive, so the same
            // dialog can be shown again; hiding a modal window still ends the pending ShowDialog
            // call.
            e.Cancel = true;
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Handle Close button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The title-bar X always reports No, whatever set of buttons is shown.
            BoxResult = "No";
            this.Close();

        }
        #endregion
    }
}
