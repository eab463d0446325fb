/*
 * Immutable field record; record equality compares the Options array by reference, not contents.
 */
namespace EnDecrypt.Core;

public record FieldDefinition(string Key, string Kind, string[] Options);
