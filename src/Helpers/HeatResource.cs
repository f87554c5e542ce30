/*
 * Looks up a string resource by key; ResourceManager returns null for unknown keys.
 */
namespace WelneLia.Helpers
{
    using WelneLia.Properties;

    public static class HeatResource
    {
        public static string GetValue(string key)
        {

            return Resources.ResourceManager.GetString(key);
        }
    }
}
