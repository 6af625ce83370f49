/*
 * Records change sets: who ran which operation and when, which flight and event ids it touched,
 * and its undo and redo state. An undo/redo result adds that change set to the shared flight edit
 * result.
 */
using System.Text.Json.Serialization;
using JalneTix.Wpf.Core.Formatting;

namespace JalneTix.Wpf.Core.Models;

public class FlightChangeSet
{
    public long Id { get; set; }
    public string Username { get; set; } = "";
    public string Operation { get; set; } = "";
    /// <summary>
    /// Only REINSTATE_MOVE gets a readable label; every other operation code shows as stored.
    /// </summary>
    [JsonIgnore]
    public string OperationLabel => Operation == "REINSTATE_MOVE" ? "Reinstate and move" : Operation;
    public DateTimeOffset Created { get; set; }
    /// <summary>
    /// Converts the offset timestamp to a UTC DateTime, dropping the offset.
    /// </summary>
    [JsonIgnore]
    public DateTime CreatedUtc => Created.UtcDateTime;
    public string Description { get; set; } = "";
    public List<long> FlightIds { get; set; } = [];
    public List<long> EventIds { get; set; } = [];
    public bool Undone { get; set; }
    public DateTimeOffset? UndoneDate { get; set; }
    public bool Redoable { get; set; }
}

public class FlightUndoRedoResult : FlightEditResult
{
    public FlightChangeSet ChangeSet { get; set; } = new();
}
