/*
 * A wizard window that chooses one or more LDAP root nodes and one sample node from a tree read
 * from the directory. The constructor binds with the credentials in Settings and builds the tree
 * recursively, capping the children shown at each level. It records every distinguished name it
 * loads in nodeList. It then restores saved values from the profile file when editing, or when a
 * draft has passed this page. The Add buttons copy the selected tree node into the text boxes.
 * Next checks the boxes against nodeList before saving and opening FieldMappings, while Prev saves
 * unchecked and returns to LdapLogin. The ShowProfilePage flag decides whether closing asks for
 * confirmation.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.DirectoryServices;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WelneLia.Helpers;

namespace WelneLia
{
    /// <summary>
    /// Interaction logic for RootNodeSelection.xaml
    /// </summary>
    public partial class RootNodeSelection : Window
    {
        /// <summary>
        /// Page number from the saved profile. It stays 0 when no file exists or pageNo is empty,
        /// so both save paths then write "2".
        /// </summary>
        int pageNo;
        /// <summary>
        /// One dialog instance is reused for every warning, error and confirmation in this window.
        /// </summary>
        CustomDialogue CDBox = new CustomDialogue();
        public RootNodeSelection()
        {
            InitializeComponent();
            try
            {
                // The tree has its own catch, so a directory that cannot be reached still lets
                // the saved draft load below, and going back keeps its roots.
                try
                {
                    using (var directoryEntry = new DirectoryEntry
                    {
                        Path = "LDAP://" + Settings.LDAPServer + "/" + Settings.LDAPDomain,
                        Username = Settings.LDAPUserName,
                        Password = Settings.LDAPPassword,
                        AuthenticationType = AuthenticationTypes.Secure
                    })
                    using (var searcher = new DirectorySearcher(directoryEntry))
                    {
                        // The match-all filter with FindOne takes the first entry the search
                        // returns. That entry's direct children become the tree roots. If FindOne
                        // finds nothing it returns null, the next call throws, and the catch
                        // leaves the tree empty.
                        searcher.Filter = "(objectClass=*)";
                        using (var entry = searcher.FindOne().GetDirectoryEntry())
                        {
                            foreach (DirectoryEntry searchResult in entry.Children)
                            {
                                // Each child is disposed once its subtree is built. The tree keeps
                                // only distinguished-name strings.
                                using (searchResult)
                                {
                                    trvLdapNodes.Items.Add(GetChildNode(searchResult));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
                }
                string LDapFileType = Settings.LDAPSettingName + ".txt";
                // The profile file is named after the setting name, e.g. setting "Corp" is read
                // from Config\LDAP\Corp.txt under the application folder.
                var path = string.Format(@"{0}\Config\LDAP\{1}", HeatApplicationFolder.Value(), LDapFileType);
                if (System.IO.File.Exists(path))
                {
                    FileHelper fp = new FileHelper();
                    // Replaces the empty default profile and copies its nodes into Settings,
                    // overriding any values a previous window left there.
                    root = fp.getConfig(LDapFileType);
                    Settings.LDAPRootNode = root.startNode;
                    Settings.LDAPSampleNode = root.sampleLdapEntry;
                }
                // Without a file, root is still the empty default, its pageNo is null, and pageNo
                // stays 0.
                if (!string.IsNullOrEmpty(root.pageNo))
                {
                    pageNo = Convert.ToInt32(root.pageNo);
                }
                // A draft saved with pageNo "3" shows its saved nodes. A new profile, or a draft
                // at page 1, starts with empty boxes.
                if (Settings.AddEditMode == "Edit" || (root.isDraft == true && pageNo > 1))
                {
                    // Trailing semicolons are removed so that a later Split does not produce an
                    // empty entry.
                    txtRootLdapNode.Text = Settings.LDAPRootNode.Trim().TrimEnd(';');
                    txtSampleLdapNode.Text = Settings.LDAPSampleNode.Trim();
                }
                else
                {
                    txtRootLdapNode.Text = string.Empty;
                    txtSampleLdapNode.Text = string.Empty;
                }

            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }
        /// <summary>
        /// Field initializers run before the constructor body, even though they are declared below
        /// it, so root and nodeList already exist when the tree is built.
        /// </summary>
        private Rootobject root = new Rootobject();
        /// <summary>
        /// Every distinguished name placed in the tree, across all levels. The Next checks compare
        /// against this list with exact, case-sensitive string matches.
        /// </summary>
        private List<string> nodeList = new List<string>();
        /// <summary>
        /// Builds the item for one entry and then recurses depth-first into its children. The cap
        /// applies per level, so every level of the subtree is still read.
        /// </summary>
        private TreeViewItem GetChildNode(DirectoryEntry entry)
        {
            TreeViewItem node = new TreeViewItem();
            node.Header = (string)entry.Properties["distinguishedName"].Value;

            // Names are added as items are created, so only nodes under the cap can pass
            // validation. Typing in a name that was skipped fails.
            nodeList.Add((node.Header).ToString());
            // Read on every call; a missing setting converts to 0, which adds no children, only
            // the notice item.
            var childMaxNode = Convert.ToInt32(ConfigurationManager.AppSettings.Get("LDAPNodeMaxValue"));
            // One-based count of the children added so far under this entry.
            var XNode = 1;
            foreach (DirectoryEntry child in entry.Children)
            {
                using (child)
                {
                    // With a maximum of 3, children 1 to 3 are added; a fourth child brings the
                    // notice item and the rest are skipped.
                    if (XNode <= childMaxNode)
                    {
                        node.Items.Add(GetChildNode(child));
                        XNode++;
                    }
                    else
                    {
                        TreeViewItem node1 = new TreeViewItem();
                        // The notice text is formatted with the raw setting string, not the
                        // converted number.
                        node1.Header = string.Format(HeatResource.GetValue("LDAP_NODE_MSG"), ConfigurationManager.AppSettings.Get("LDAPNodeMaxValue"));
                        node.Items.Add(node1);
                        // Stops reading this entry's children, so none of the later ones reach
                        // nodeList.
                        break;
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// The tree item under the pointer gets focus before the menu opens. A TreeViewItem becomes
        /// selected when it receives focus, so the Add buttons act on the item that was
        /// right-clicked.
        /// </summary>
        private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                // Marked handled so the tree's own right-button handling does not run after this.
                e.Handled = true;
                ContextMenu cm = this.FindResource("cmButton") as ContextMenu;
                cm.PlacementTarget = sender as Button;
                cm.IsOpen = true;
            }
        }
        /// <summary>
        /// Climbs visual parents from the clicked element. It returns null when the click is
        /// outside every tree item.
        /// </summary>
        static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }
        /// <summary>
        /// Appends the selected node to the root list. With the box holding "A", selecting B gives
        /// "A;B", and selecting A again only shows a warning.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem selectedNode = trvLdapNodes.SelectedItem as TreeViewItem;
            try
            {
                if (selectedNode == null)
                {
                    CDBox.Show(HeatResource.GetValue("LDAP_ROOT_SEL_ERR"), HeatResource.GetValue("HEAT_WARNING"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Warning);
                }
                else if (string.IsNullOrEmpty(txtRootLdapNode.Text.Trim()))
                {
                    // The first node fills the box without updating Settings. Next and Prev copy
                    // the box into Settings anyway.
                    txtRootLdapNode.Text = selectedNode.Header.ToString().Trim();
                }
                else
                {
                    // Entries are trimmed before the exact, case-sensitive duplicate check.
                    string[] aa = txtRootLdapNode.Text.Trim().Split(';');
                    string[] array = aa.Select(t => t.Trim()).ToArray();
                    if (Array.IndexOf(array, selectedNode.Header.ToString().Trim()) != -1)
                    {
                        CDBox.Show(HeatResource.GetValue("LDAP_ROOT_NODE_SEL_ERR"), HeatResource.GetValue("HEAT_WARNING"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Warning);
                    }
                    else
                    {
                        txtRootLdapNode.Text = txtRootLdapNode.Text + ";" + selectedNode.Header.ToString();
                    }
                    // Reached for both duplicates and appends, so Settings always mirrors the box
                    // after this branch.
                    Settings.LDAPRootNode = txtRootLdapNode.Text;
                }
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }
        /// <summary>
        /// Unlike the root list, the sample is replaced rather than appended.
        /// </summary>
        private void btnSampleAdd_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem selectedNode = trvLdapNodes.SelectedItem as TreeViewItem;
            try
            {
                if (selectedNode == null)
                {
                    CDBox.Show(HeatResource.GetValue("LDAP_ROOT_SEL_ERR"), HeatResource.GetValue("HEAT_WARNING"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Warning);
                }
                else
                {
                    txtSampleLdapNode.Text = selectedNode.Header.ToString().Trim();
                    Settings.LDAPSampleNode = txtSampleLdapNode.Text.Trim();

                }
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Errors are prepended, so root-list messages appear above the sample message. One copy is
        /// added for each unmatched root entry. For example, "A;;B" gives one error for its empty
        /// middle entry.
        /// </summary>
        private void ValidateAndProceed()
        {
            try
            {
                string missingFields = string.Empty;
                if (string.IsNullOrEmpty(txtSampleLdapNode.Text.Trim()))
                {
                    missingFields = HeatResource.GetValue("LDAP_SAMPLE_SEL_ERR") + "\n";
                    txtSampleLdapNode.Focus();
                }
                else if (!nodeList.Any(item => item == txtSampleLdapNode.Text.ToString().Trim()))
                {
                    missingFields = HeatResource.GetValue("LDAP_ROOT_NODE_VAL_ERROR") + "\n" + missingFields;
                    txtSampleLdapNode.Focus();
                }
                if (string.IsNullOrEmpty(txtRootLdapNode.Text.Trim()))
                {
                    missingFields = HeatResource.GetValue("LDAP_ROOT_SEL_ERR") + "\n" + missingFields;
                    txtRootLdapNode.Focus();
                }
                else
                {
                    // Trailing semicolons are removed so that "A;B;" checks only A and B.
                    var value = txtRootLdapNode.Text.Trim().TrimEnd(';');
                    string[] array = value.Split(';');
                    foreach (string item in array)
                    {
                        if (!nodeList.Any(item1 => item1 == item.ToString().Trim()))
                        {
                            missingFields = HeatResource.GetValue("LDAP_ROOT_NODE_VAL_ERROR") + "\n" + missingFields;
                            txtRootLdapNode.Focus();
                        }
                    }
                }
                if (string.IsNullOrEmpty(missingFields))
                {
                    // Success. Proceed to next page.
                    Settings.LDAPRootNode = txtRootLdapNode.Text.Trim();
                    Settings.LDAPSampleNode = txtSampleLdapNode.Text.Trim();
                    root.startNode = Settings.LDAPRootNode;
                    root.sampleLdapEntry = Settings.LDAPSampleNode;
                    // Raises pageNo to 2 only if it is below 2. A draft that reached a later page
                    // keeps its number.
                    if (pageNo < 2)
                    {
                        root.pageNo = "2";
                    }
                    FileHelper fp = new FileHelper();
                    // The profile is saved before the next window is created.
                    fp.writeConfig(root);
                    // The wait cursor and disabled buttons cover the next window's constructor,
                    // which runs on this thread. Show returns without waiting for that window to
                    // close.
                    Mouse.OverrideCursor = Cursors.Wait;
                    btnNext.IsEnabled = false;
                    btnPrev.IsEnabled = false;
                    btnCancel.IsEnabled = false;

                    FieldMappings _FieldMappings = new FieldMappings();
                    _FieldMappings.Show();
                    btnNext.IsEnabled = true;
                    btnPrev.IsEnabled = true;
                    btnCancel.IsEnabled = true;
                    // ShowProfilePage is false at this point, so Window_Closing closes without
                    // asking.
                    this.Close();
                }
                else
                {
                    Mouse.OverrideCursor = null;
                    CDBox.Show(missingFields, HeatResource.GetValue("HEAT_ERROR"), CustomDialogue.CDMessageBoxButtons.OK, CustomDialogue.CDMessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
            finally
            {
                // Clears the cursor on success, failure and exception alike.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// True until a navigation button is pressed, and again after Next when its checks fail;
        /// it decides whether closing the window asks for confirmation.
        /// </summary>
        private bool ShowProfilePage = true;

        /// <summary>
        /// Clearing the flag first lets the Close call inside ValidateAndProceed skip the exit
        /// prompt.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProfilePage = false;
                ValidateAndProceed();
                // The window is still open only when the checks failed, so closing it asks again.
                ShowProfilePage = true;
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }
        /// <summary>
        /// Saves whatever is in the boxes without any checks, so incomplete values persist in the
        /// profile and in Settings. It then returns to LdapLogin.
        /// </summary>
        private void ValidateAndBack()
        {
            try
            {
                Settings.LDAPRootNode = txtRootLdapNode.Text.Trim();
                Settings.LDAPSampleNode = txtSampleLdapNode.Text.Trim();
                root.startNode = Settings.LDAPRootNode;
                root.sampleLdapEntry = Settings.LDAPSampleNode;
                if (pageNo < 2)
                {
                    root.pageNo = "2";
                }
                FileHelper fp = new FileHelper();
                fp.writeConfig(root);
                Mouse.OverrideCursor = Cursors.Wait;
                btnNext.IsEnabled = false;
                btnPrev.IsEnabled = false;
                btnCancel.IsEnabled = false;
                LdapLogin _page2 = new LdapLogin();
                _page2.Show();
                btnNext.IsEnabled = true;
                btnPrev.IsEnabled = true;
                btnCancel.IsEnabled = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Clears the flag so that the Close call in ValidateAndBack does not ask for confirmation.
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProfilePage = false;
                ValidateAndBack();
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Returns to Profiles without saving this page's changes and without the exit prompt.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowProfilePage = false;
                Profiles _Profiles = new Profiles();
                _Profiles.Show();
                this.Close();
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Handles every close, including the title-bar button. When the flag is set, Yes opens
        /// Profiles and lets the close proceed, and No cancels it.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ShowProfilePage)
            {
                CustomDialogue.CDMessageBoxResult result = CDBox.Show(HeatResource.GetValue("HEAT_EXIT_CONFIRMATION"), HeatResource.GetValue("HEAT_CONFIRMATION"), CustomDialogue.CDMessageBoxButtons.YesNo, CustomDialogue.CDMessageBoxIcon.Question);
                if (result == CustomDialogue.CDMessageBoxResult.Yes)
                {
                    Profiles _Profiles = new Profiles();
                    _Profiles.Show();
                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                }
            }
            else
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Moves the help panel beside the focused control and loads its texts.
        /// </summary>
        private void Control_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                Point relativePoint = new Point();
                string tabName = string.Empty;
                // Both points are taken in screen coordinates, so their Y difference is the
                // control's offset inside main.
                Point p = main.PointToScreen(new Point(0, 0));

                Point p1 = p;
                if (sender is ComboBox)
                {
                    relativePoint = ((ComboBox)sender).PointToScreen(new Point(0, 0));
                    tabName = ((ComboBox)sender).Name;
                }
                else if (sender is TextBox)
                {
                    relativePoint = ((TextBox)sender).PointToScreen(new Point(0, 0));
                    tabName = ((TextBox)sender).Name;
                }
                else if (sender is PasswordBox)
                {
                    relativePoint = ((PasswordBox)sender).PointToScreen(new Point(0, 0));
                    tabName = ((PasswordBox)sender).Name;
                }
                // positions the help canvas next to the focused control.
                Canvas.SetTop(grdContextHelp, relativePoint.Y - p1.Y - 5);
                // Resource keys come from the control name in upper case, e.g. txtRootLdapNode
                // looks up "TXTROOTLDAPNODE_FIELDNAME". A sender of any other type leaves the name
                // empty, giving "_FIELDNAME", with the panel placed from point (0,0).
                ucContextHelp.FieldName = HeatResource.GetValue((tabName + "_FieldName").ToUpper());
                ucContextHelp.HelpMessage = HeatResource.GetValue((tabName + "_HelpMessage").ToUpper());
                ucContextHelp.ExampleMessage = HeatResource.GetValue((tabName + "_ExampleMessage").ToUpper());
            }
            catch (Exception ex)
            {
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
            }
        }

        /// <summary>
        /// Focusing the root box on load makes it the first control to receive focus in this
        /// window.
        /// </summary>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            txtRootLdapNode.Focus();
        }

    }
}
