/*
 * Immutable record holding one parameter's key, label, location, required flag, hint, default and
 * options.
 */
namespace EnDecrypt.Core;

public record ApiParameter(
    string Key,
    string Label,
    string Location,
    bool Required,
    string Hint,
    string DefaultValue,
    string[] Options);
