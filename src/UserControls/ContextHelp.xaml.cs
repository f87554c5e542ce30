/*
 * Exposes string properties that read and write the text of named text blocks in the control's
 * markup, letting callers set a help tip, an example and a field name.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelneLia.UserControls
{
    /// <summary>
    /// Interaction logic for ContextHelp.xaml
    /// </summary>
    public partial class ContextHelp : UserControl
    {
        public ContextHelp()
        {
            InitializeComponent();
        }

        public string HelpMessage
        {
            get { return tbHelpTip.Text; }
            set { tbHelpTip.Text = value; }
        }

		public string ExampleMessage
		{
			get { return tbExample.Text; }
			set { tbExample.Text = value; }
		}

       public string FieldName
        {
            get { return tbFieldName.Text; }
            // Writes the name into both tbFieldName and tbFieldNamebot, while the getter reads
            // only tbFieldName.
            set { tbFieldName.Text = tbFieldNamebot.Text = value; }
        }
    }
}
