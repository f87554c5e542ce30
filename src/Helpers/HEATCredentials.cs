/*
 * Groups the four HEAT connection values that Settings also holds as static properties.
 */
namespace WelneLia.Helpers
{
    public class HEATCredentials
    {
        public string HeatUrl { get; set; }
        public string HeatUserName { get; set; }
        public string HeatPassword { get; set; }
        public string HeatTenantID { get; set; }
    }
}
