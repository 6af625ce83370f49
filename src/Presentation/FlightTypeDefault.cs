/*
 * Classifies a route as INTERNATIONAL if any leg joins two different positive country ids. Legs
 * with unknown countries are ignored, and no legs gives DOMESTIC.
 */
using JalneTix.Wpf.Core.Models;

namespace JalneTix.Wpf.Core.Presentation
{
    public static class FlightTypeDefault
    {
        public static string ForLegs(IEnumerable<(Airport Departure, Airport Arrival)> legs)
            => legs.Any(leg => leg.Departure?.City?.Country?.Id is > 0 && leg.Arrival?.City?.Country?.Id is > 0 &&
                leg.Departure.City.Country.Id != leg.Arrival.City.Country.Id) ? "INTERNATIONAL" : "DOMESTIC";
    }
}
