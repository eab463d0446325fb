/*
 * Immutable country record whose ToString renders Name followed by Code in parentheses.
 */
namespace EnDecrypt.Core;

public record Country(string Code, string Alpha2, string Name, string KoreanName)
{
    public override string ToString() => Name + " (" + Code + ")";
}
