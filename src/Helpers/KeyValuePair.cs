/*
 * Pairs a stored value with its display text, both as strings.
 */
using System.Collections.Generic;

namespace WelneLia.Helpers
{
    public class KeyValuePair
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }
}
