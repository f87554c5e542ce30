namespace WelneLia.Helpers
{
    using System.IO;
    using System.Xml.Serialization;

    public static class ParseHelpers
    {
        /// <summary>
        /// Deserializes XML text into an object of type T.
        /// </summary>
        public static T ParseXML<T>(string xml) where T : class
        {
            using (var reader = new StringReader(xml.Trim()))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
