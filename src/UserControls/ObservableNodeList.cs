/*
 * Holds titled, selectable nodes for binding and turns the selected ones into a single
 * comma-separated string.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace WelneLia.UserControls
{
    public class Node
    {
        public Node(string n, string value)
        {
            Title = n;
            this.value = value;
        }

        /// <summary>
        /// With only a title given, value stays null.
        /// </summary>
        public Node(string p)
        {
            Title = p;
        }

        public string Title { get; set; }
        public bool IsSelected { get; set; }
        public string value { get; set; }
    }
    public class ObservableNodeList : ObservableCollection<Node>
    {
        public ObservableNodeList() : base()
        {

        }

        /// <summary>
        /// Joins the titles of selected nodes in list order: if A and B are selected the result is
        /// "A,B", and if none are selected it is an empty string. TrimEnd removes the trailing
        /// separator, along with any commas at the end of the last selected title.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (var item in Items)
            {
                if (item.IsSelected)
                {
                    builder.Append(item.Title);
                    builder.Append(',');
                }
            }
            return builder.ToString().TrimEnd(',');
        }
    }
}
