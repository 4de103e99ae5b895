/*
 * String-only record of a device's serial, side, subregion, bandwidth, product and a data payload.
 */
namespace Shared
{
    public class StatisticsData
    {
        public string SerialNumber { get; set; }

        public string Side { get; set; }

        public string Subregion { get; set; }

        public string Bandwidth { get; set; }

        public string ProductID { get; set; }

        public string Data { get; set; }
    }
}
