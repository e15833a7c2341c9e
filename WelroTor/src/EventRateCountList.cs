using System.Collections.Generic;

namespace WelroTor
{
    /// <summary>
    /// Rating results of one agenda item: how many ratings each rate got, and the totals.
    /// </summary>
    public class EventRateCountList
    {
        public List<RateCount> Rates { get; set; }
        public RateTotals TotalRates { get; set; }
    }

    public class RateCount
    {
        public int Rate { get; set; }
        public int Count { get; set; }
    }

    public class RateTotals
    {
        public int TotalRates { get; set; }
        public int TotalUsers { get; set; }
    }
}
