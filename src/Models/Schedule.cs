using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

// What applying a schedule would do, without doing it: the flights that
// would be kept, created and deleted, and the flights affected.
public class ScheduleImpact
{
    public int FlightsKept { get; set; }
    public int FlightsCreated { get; set; }
    public int FlightsDeleted { get; set; }
    public List<ScheduleImpactAffectedFlight> Affected { get; set; } = new();
}

// What a schedule looks like across a daylight-saving change under each of
// the two ways of anchoring it: keeping the UTC times or keeping the local
// times.
public class ScheduleDstCheck
{
    public List<ScheduleDstChange> Changes { get; set; } = new();
    /// <summary>
    /// Either option may be absent, so readers must handle null for both.
    /// </summary>
    public ScheduleDstOption? KeepUtc { get; set; }
    public ScheduleDstOption? KeepLocal { get; set; }
}

public class ScheduleDstOption
{
    public int Schedules { get; set; }
    public List<ScheduleDstPeriod> Periods { get; set; } = new();
}

public class ScheduleDstPeriod
{
    public int Schedule { get; set; }
    public DateOnly Effective { get; set; }
    public DateOnly Discontinue { get; set; }
    public string Days { get; set; } = "";
    public List<ScheduleDstLeg> Legs { get; set; } = new();
}

public class ScheduleDstLeg
{
    public int LegNo { get; set; }
    public string DepartureStation { get; set; } = "";
    public string ArrivalStation { get; set; } = "";

    /// <summary>
    /// Each of the four times is read and written through ClockTimeJsonConverter rather than the
    /// default TimeOnly format.
    /// </summary>
    [JsonConverter(typeof(ClockTimeJsonConverter))]
    public TimeOnly DepartureLocal { get; set; }

    [JsonConverter(typeof(ClockTimeJsonConverter))]
    public TimeOnly DepartureUtc { get; set; }

    [JsonConverter(typeof(ClockTimeJsonConverter))]
    public TimeOnly ArrivalLocal { get; set; }

    [JsonConverter(typeof(ClockTimeJsonConverter))]
    public TimeOnly ArrivalUtc { get; set; }

    /// <summary>
    /// Day offsets for departure and arrival are kept separately from the times. Each TimeOnly
    /// holds only a clock reading.
    /// </summary>
    public int DeparturePlusDay { get; set; }
    public int PlusDay { get; set; }
    public int BlockMinutes { get; set; }
}

public class ScheduleImpactAffectedFlight
{
    public long FlightId { get; set; }
    public string FlightDesignator { get; set; } = "";
    public DateOnly? OperatingDate { get; set; }
}

public class ScheduleDstChange
{
    public string Station { get; set; } = "";
    public DateOnly Date { get; set; }
    /// <summary>Minutes.</summary>
    public int Adjustment { get; set; }
}
