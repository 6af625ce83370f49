/*
 * Decides when equipment of another aircraft type needs confirmation, and which type versions are
 * offered. Candidates gathers versions of the target type over a set of dates. Label and
 * IsSavedVersion form and read a "codeVnumber" label, and ExplicitVersionId decides whether a
 * chosen version id is passed on.
 */
using JalneTix.Wpf.Core.Models;
using System.Globalization;

namespace JalneTix.Wpf.Core.Presentation
{
    /// <summary>Pure cross-type equipment policy.</summary>
    public static class CrossTypeEquipment
    {
        /// <summary>
        /// A null source type never equals a target id, so it always needs confirmation.
        /// </summary>
        public static bool NeedsConfirmation(long? sourceTypeId, long targetTypeId)
            => sourceTypeId != targetTypeId;

        /// <summary>
        /// For each date, candidates come from the active versions of assignments active on that
        /// date; when there are none, all active versions are used. Only versions of the target
        /// type are kept.
        /// </summary>
        public static List<AircraftTypeVersion> Candidates(long targetTypeId, IEnumerable<DateOnly> dates,
            IReadOnlyCollection<AircraftVersion> assignments, IReadOnlyCollection<AircraftTypeVersion> activeVersions)
        {
            var candidates = new List<AircraftTypeVersion>();
            foreach (var date in dates.Distinct())
            {
                // Both date bounds are inclusive, and a missing bound counts as open-ended.
                var fromAssignments = assignments
                    .Where(assignment => assignment.Status == "ACTIVE"
                        && (assignment.Effective is not { } from || from <= date)
                        && (assignment.Discontinue is not { } until || until >= date))
                    .Select(assignment => assignment.AircraftTypeVersion)
                    .OfType<AircraftTypeVersion>()
                    .Where(version => version.Status == "ACTIVE")
                    .ToList();
                var group = fromAssignments.Count > 0 ? fromAssignments :
                    activeVersions.Where(version => version.Status == "ACTIVE").ToList();
                candidates.AddRange(group.Where(version =>
                    version.AircraftType is { } type && type.Id == targetTypeId));
            }
            // Duplicates across dates collapse by Id, keeping the first one seen, before sorting
            // by version number.
            return candidates
                .DistinctBy(version => version.Id)
                .OrderBy(version => version.TypeVersion)
                .ToList();
        }

        public static string Label(AircraftTypeVersion version)
        {
            var type = version.AircraftType;
            // Prefers IATA, then ICAO, then the name, so IATA code AB with version 3 gives "ABV3".
            var code = type?.IataCode ?? type?.IcaoCode ?? type?.Name ?? "";
            return $"{code}V{version.TypeVersion}";
        }

        public static bool IsSavedVersion(AircraftTypeVersion version, long? savedTypeId, string savedVersion)
        {
            // Uses the last V, so a code that itself contains V still parses, for example "ABV3"
            // gives 3.
            var marker = savedVersion.LastIndexOf('V');
            // A null saved type id matches a version whose type is also null.
            if (version.AircraftType?.Id != savedTypeId || marker < 0)
                return false;
            return int.TryParse(savedVersion[(marker + 1)..], NumberStyles.Integer,
                CultureInfo.InvariantCulture, out var number) && number == version.TypeVersion;
        }

        /// <summary>
        /// With one candidate or none the choice is implicit and null is returned.
        /// </summary>
        public static long? ExplicitVersionId(IReadOnlyCollection<AircraftTypeVersion> candidates,
            AircraftTypeVersion? selected)
            => candidates.Count > 1 ? selected?.Id : null;
    }
}
