/*
 * Turns a session's privileges and the chosen plan into a denial message, or null when the action
 * is allowed. Denial checks a privilege expression and, for plan writes, falls through to
 * PlanReadOnlyReason. SimulationActionDenial chains a privilege check with the
 * simulation-ownership check.
 */
using JalneTix.Wpf.Core.Models;
using JalneTix.Wpf.Core.Session;

namespace JalneTix.Wpf.Core.Presentation;

public static class AccessPolicy
{
    public static string? PlanReadOnlyReason(SessionContext session, Plan? plan)
    {
        if (plan is null) return "Choose a plan before making changes";
        // Any plan type other than "MAIN" needs the simulation write privilege.
        var privilege = plan.Type == "MAIN" ? "PLAN_WRITE_MAIN" : "PLAN_WRITE_SIMULATION";
        if (!session.HasPrivilege(privilege)) return $"Needs {privilege}";
        // The owner match ignores case, and SIMULATION_MANAGE_ANY overrides ownership.
        if (plan.Type == "SIMULATION" &&
            !String.Equals(plan.CreatedBy, session.Username, StringComparison.OrdinalIgnoreCase) &&
            !session.HasPrivilege("SIMULATION_MANAGE_ANY"))
            return $"Simulation {plan.Name} belongs to {plan.CreatedBy}; needs SIMULATION_MANAGE_ANY";
        return null;
    }

    public static string? SimulationOwnerDenial(SessionContext session, Plan? plan)
    {
        if (plan is null || plan.Type != "SIMULATION") return "Choose a simulation";
        return String.Equals(plan.CreatedBy, session.Username, StringComparison.OrdinalIgnoreCase) ||
            session.HasPrivilege("SIMULATION_MANAGE_ANY")
                ? null
                : $"Simulation {plan.Name} belongs to {plan.CreatedBy}; needs SIMULATION_MANAGE_ANY";
    }

    /// <summary>
    /// A missing privilege is reported first, and ownership is checked only when the privilege is
    /// held.
    /// </summary>
    public static string? SimulationActionDenial(
        SessionContext session,
        string privilege,
        Plan? plan) =>
        Denial(session, privilege) ?? SimulationOwnerDenial(session, plan);

    public static string? Denial(
        SessionContext session,
        string privileges,
        Plan? plan = null,
        bool writesPlan = false)
    {
        // '|' separates alternatives and '&' joins privileges needed together. For example,
        // "A&B|C" passes with A and B, or with C alone, and otherwise fails with "Needs A and B or
        // C".
        var groups = privileges
            .Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(group => group.Split('&', StringSplitOptions.RemoveEmptyEntries |
                StringSplitOptions.TrimEntries))
            .ToArray();
        // An empty or blank expression gives no groups and so grants access.
        if (groups.Length > 0 &&
            !groups.Any(group => group.All(session.HasPrivilege)))
            return "Needs " + String.Join(" or ", groups.Select(group => String.Join(" and ", group)));
        // When no plan is passed, the session's current plan is checked.
        return writesPlan ? PlanReadOnlyReason(session, plan ?? session.CurrentPlan) : null;
    }

    /// The one screen-key → privilege table.
    public static string ScreenPrivilege(string screen) => screen switch
    {
        "Gantt" or "AircraftEvents" => "GANTT_VIEW",
        "FlightSchedules" => "SCHEDULE_VIEW",
        "FlightBrowser" => "FLIGHT_BROWSER_VIEW",
        "ProblemAlert" => "PROBLEM_VIEW",
        _ => "BASIC_DATA_VIEW"
    };
}
