using System.Globalization;

namespace JalneTix.Wpf.Core.Formatting;

// An aircraft version, spelled out: the station code it serves (IATA where
// there is one, ICAO otherwise), followed by "V" and its version number. The
// number is not decoration: the station alone does not name a version.
public static class AircraftVersionLabel
{
    /// <summary>
    /// A null version leaves a bare "V" suffix. With no usable codes the label starts with "V".
    /// </summary>
    public static string Format(string? iata, string? icao, int? version) =>
        PreferIata(iata, icao) + "V" + version?.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// A whitespace-only IATA code counts as missing, so the code falls back to ICAO.
    /// </summary>
    static string PreferIata(string? iata, string? icao) =>
        !string.IsNullOrWhiteSpace(iata) ? iata
            : !string.IsNullOrWhiteSpace(icao) ? icao
            : "";
}
