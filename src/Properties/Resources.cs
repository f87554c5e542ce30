/*
 * Gives the resource manager for the program's embedded Resources strings, created on the first
 * access to ResourceManager and reused on every later one.
 */
namespace WelneLia.Properties
{
    using System.Resources;

    /// <summary>
    /// Looks up the strings of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("WelneLia.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
