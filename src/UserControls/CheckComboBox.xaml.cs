using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelneLia.UserControls
{
    /// <summary>
    /// A drop-down of check boxes, one for each node of ItemsSource; Text is the checked titles
    /// joined by commas.
    /// </summary>
    public partial class CheckComboBox : UserControl
    {
        public CheckComboBox()
        {
            InitializeComponent();
        }

        public ObservableNodeList ItemsSource
        {
            get { return (ObservableNodeList)cmbNodes.ItemsSource; }
            set
            {
                cmbNodes.ItemsSource = value;
                tbText.Text = Text;
            }
        }

        public string Text
        {
            get { return ItemsSource == null ? string.Empty : ItemsSource.ToString(); }
        }

        /// <summary>
        /// A UserControl takes no focus of its own, so Focus() on this control hands it to the
        /// drop-down.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this) cmbNodes.Focus();
        }

        private void cmbNodes_DropDownClosed(object sender, EventArgs e)
        {
            // A row picked outside its check box is not a choice, so the box shows the text only.
            cmbNodes.SelectedIndex = -1;
            tbText.Text = Text;
        }
    }
}
