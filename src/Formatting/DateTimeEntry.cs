/*
 * Edits date and time fields through fixed-width masks. Date text holds seven or nine slots
 * (ddMMMyy or ddMMMyyyy), and time text holds __:__ with a fixed colon. Type and Erase rebuild the
 * mask from the current text with Slots, change the selected or caret slots, and return an
 * EntryEdit with the new text and caret. Error judges the finished text.
 */
namespace JalneTix.Wpf.Core.Formatting;
public enum DateTimeEntryKind { Date, Time }
/// <summary>
/// A rejected edit carries back the original text and caret, with Accepted false.
/// </summary>
public record EntryEdit(string Text, int Caret, bool Accepted);

/// <summary>Tab-through date entry with read-only separators and column-preserving replacement.</summary>
public static class DateTimeEntry
{
    /// <summary>Types or pastes into the slot mask with fixed separators; a nine-character paste or value keeps the four-digit year layout.</summary>
    public static EntryEdit Type(string text, int start, int length, string input, DateTimeEntryKind kind, bool paste = false)
    {
        // The nine-slot layout applies when a nine-character value is pasted, or when the current
        // text already has nine characters and the selection does not cover all of it.
        var fourDigitYear = kind == DateTimeEntryKind.Date && (paste && input.Trim().Length == 9 || text.Length == 9 && length < text.Length);
        var slots = Slots(text, kind, fourDigitYear);
        var caret = Math.Clamp(start, 0, slots.Length);
        Clear(slots, caret, length, kind);
        var source = paste ? input.Trim() : input;
        var accepted = false;
        foreach (var c in source.ToUpperInvariant())
        {
            if (kind == DateTimeEntryKind.Time && paste && c == ':') continue;
            caret = Next(caret, kind);
            // A single character that does not fit its slot, or that runs past the mask, rejects
            // the whole input rather than keeping part of it.
            if (caret >= slots.Length || !Allowed(c, caret, kind)) return new(text, start, false);
            slots[caret++] = c;
            accepted = true;
        }
        // For example, typing 1 and then 2 into an empty time gives 1_:__ with caret 1, then 12:__
        // with caret 3, past the colon.
        return accepted ? new(new string(slots), Next(caret, kind), true) : new(text, start, false);
    }

    /// <summary>Erases one slot while preserving fixed separators.</summary>
    public static EntryEdit Erase(string text, int start, int length, bool backspace, DateTimeEntryKind kind)
    {
        if (text.Length == 0 || length >= text.Length) return new("", 0, true);
        var slots = Slots(text, kind, kind == DateTimeEntryKind.Date && text.Length == 9);
        start = Math.Clamp(start, 0, slots.Length);
        if (length > 0) Clear(slots, start, length, kind);
        else
        {
            start = backspace ? start - 1 : start;
            // A caret next to the colon steps over it, so backspace at 3 in 12:30 clears slot 1
            // and gives 1_:30.
            if (kind == DateTimeEntryKind.Time && start == 2) start += backspace ? -1 : 1;
            if (start >= 0 && start < slots.Length) slots[start] = '_';
        }
        // A mask with no filled slot collapses to empty text.
        var plain = slots.All(c => c == ':' || c == '_') ? "" : new string(slots);
        return new(plain, Math.Clamp(start, 0, slots.Length), true);
    }

    /// <summary>Field validation message, or null for a complete valid value or empty field.</summary>
    public static string? Error(string? text, DateTimeEntryKind kind)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        var parsed = kind == DateTimeEntryKind.Date
            ? AviationDate.TryParse(text, out _)
            : TimeOnly.TryParseExact(text, "HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _);
        return parsed ? null : kind == DateTimeEntryKind.Date ? "Enter a valid date as ddMMMyy, for example 25OCT26." : "Enter a valid time as HH:mm (00:00 to 23:59).";
    }

    private static char[] Slots(string text, DateTimeEntryKind kind, bool extended)
    {
        var value = (kind == DateTimeEntryKind.Time ? "__:__" : extended ? "_________" : "_______").ToCharArray();
        for (var i = 0; i < Math.Min(text.Length, value.Length); i++)
            if (Allowed(char.ToUpperInvariant(text[i]), i, kind)) value[i] = char.ToUpperInvariant(text[i]);
        return value;
    }

    private static bool Allowed(char c, int position, DateTimeEntryKind kind) => kind == DateTimeEntryKind.Date
        ? position is 0 or 1 ? c is >= '0' and <= '9' : position is >= 2 and <= 4 ? c is >= 'A' and <= 'Z' : c is >= '0' and <= '9'
        : position != 2 && c is >= '0' and <= '9';

    /// <summary>
    /// Only the time colon at position 2 is skipped.
    /// </summary>
    private static int Next(int position, DateTimeEntryKind kind) => kind == DateTimeEntryKind.Time && position == 2 ? 3 : position;

    private static void Clear(char[] slots, int start, int length, DateTimeEntryKind kind)
    {
        for (var i = start; i < Math.Min(slots.Length, start + length); i++)
            if (kind == DateTimeEntryKind.Date || i != 2) slots[i] = '_';
    }
}
