/*
 * Holds one column mapping read from a profile: header name, directory attribute, fixed value and
 * text flags.
 */
namespace WelneLia.Helpers
{
    public class FieldMapping
    {
        public string GridObjectField { get; set; }
        public string GridDirectoryField { get; set; }
        public string GridUseDefault { get; set; }
        public string GridValue { get; set; }
        public string GridIsRequired { get; set; }
    }
}
