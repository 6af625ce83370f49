/*
 * Holds open documents keyed by string so that opening a key twice reuses the first document, and
 * snapshots edit values to detect unsaved changes.
 */
using System.Collections.ObjectModel;

namespace JalneTix.Wpf.Core.Presentation
{
    public record Document<T>(string Key, string Title, T Content);

    public class DocumentWorkspace<T>
    {
        public ObservableCollection<Document<T>> Documents { get; } = new();

        /// <summary>
        /// For an existing key, create is never called and the original title is kept.
        /// </summary>
        public Document<T> Open(string key, string title, Func<T> create)
        {
            var existing = Documents.FirstOrDefault(d => d.Key == key);
            if (existing is not null)
                return existing;

            var document = new Document<T>(key, title, create());
            Documents.Add(document);
            return document;
        }

        /// <summary>
        /// Records compare by value, so any document with an equal key, title and content is
        /// removed.
        /// </summary>
        public bool Close(Document<T> document) => Documents.Remove(document);
    }

    /// <summary>
    /// Before Accept is called the baseline is empty, so any non-empty set of values counts as
    /// changed.
    /// </summary>
    public class EditSnapshot
    {
        private Dictionary<string, object?> _baseline = new();

        public void Accept(IReadOnlyDictionary<string, object?> values)
            => _baseline = new Dictionary<string, object?>(values);

        /// <summary>
        /// Values are compared with object.Equals, so reference types without their own equality
        /// differ unless they are the same instance.
        /// </summary>
        public bool HasChanges(IReadOnlyDictionary<string, object?> values)
            => values.Count != _baseline.Count || values.Any(pair =>
                    !_baseline.TryGetValue(pair.Key, out var oldValue) ||
                    !Equals(oldValue, pair.Value));
    }
}
