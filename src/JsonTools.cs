/*
 * Parses JSON text with a hand-written recursive descent parser into a small Node tree, then
 * renders that tree either as indented text or as a single-line canonical form. Pretty, Lenient
 * and ReferenceObject all parse first. Pretty and ReferenceObject catch FormatException and retry
 * after NormalizeQuotes turns curly double quotes into ASCII ones, while Lenient always normalizes
 * first; Lenient and ReferenceObject also accept a trailing comma. Strings and keys stay as raw
 * quoted source tokens in the tree, so Render copies them unchanged while RenderReference decodes
 * them with Unquote and re-encodes them with Quote.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace EnDecrypt.Core;

/// <summary>JSON 文本的格式化与规范化工具。</summary>
public static class JsonTools
{
    /// <summary>美化 JSON；可选地在解析失败时修复智能双引号后重试。</summary>
    public static string Pretty(string text, bool repairSmartQuotes = false)
    {
        // The exception filter makes the retry happen only when repair is requested; otherwise the
        // first parse error propagates, and a failure in the retry always propagates.
        try { return Render(new Parser(text).Parse(), 0, true); }
        catch (FormatException) when (repairSmartQuotes)
        { return Render(new Parser(NormalizeQuotes(text)).Parse(), 0, true); }
    }

    /// <summary>宽松模式：修复智能双引号并允许末尾逗号。</summary>
    public static string Lenient(string text) => Render(new Parser(NormalizeQuotes(text), true).Parse(), 0, true);

    /// <summary>返回单行规范对象，非 ASCII 字符转义，重复键取最后的值；解析失败时修复智能双引号后重试。</summary>
    public static string ReferenceObject(string text)
    {
        // Unlike Pretty, the retry here is unconditional, and both attempts permit a trailing
        // comma.
        try { return RenderReference(new Parser(text, true).Parse()); }
        catch (FormatException) { return RenderReference(new Parser(NormalizeQuotes(text), true).Parse()); }
    }

    /// <summary>C 风格双引号字符串编码，可选转义非 ASCII 字符。</summary>
    public static string Quote(string text, bool ascii = false) =>
        new System.Text.StringBuilder("\"").AppendJoin("", text.Select(ch => ch switch
        {
            '"' => "\\\"", '\\' => "\\\\", '\b' => "\\b", '\f' => "\\f", '\n' => "\\n", '\r' => "\\r", '\t' => "\\t",
            _ when ch < ' ' || (ascii && ch > '~') => "\\u" + ((int)ch).ToString("x4"),
            _ => ch.ToString()
        })).Append('"').ToString();

    /// <summary>生成紧凑单行 JSON，按原顺序保留键值。</summary>
    public static string Object(IEnumerable<KeyValuePair<string, string>> pairs) =>
        "{" + string.Join(',', pairs.Select(p => Quote(p.Key) + ":" + Quote(p.Value))) + "}";

    /// <summary>
    /// Decodes a raw string token including its surrounding quotes, so only the inner characters
    /// are walked. It does no validation of its own and relies on StringToken having accepted the
    /// token; escaped quote, backslash and slash fall through to the character itself.
    /// </summary>
    private static string Unquote(string token)
    {
        var result = new System.Text.StringBuilder();
        for (int i = 1; i < token.Length - 1; i++)
        {
            char c = token[i];
            if (c != '\\') { result.Append(c); continue; }
            c = token[++i];
            if (c == 'u') { result.Append((char)int.Parse(token.AsSpan(i + 1, 4), System.Globalization.NumberStyles.HexNumber)); i += 4; continue; }
            result.Append(c switch { 'b' => '\b', 'f' => '\f', 'n' => '\n', 'r' => '\r', 't' => '\t', _ => c });
        }
        return result.ToString();
    }

    private static string NormalizeQuotes(string text)
    {
        var result = new System.Text.StringBuilder();
        bool inString = false, escaped = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (escaped) { result.Append(c); escaped = false; continue; }
            // A backslash starts an escape only inside a string, so an escaped ASCII quote does
            // not flip inString.
            if (inString && c == '\\') { result.Append(c); escaped = true; continue; }
            if (c == '"') { inString = !inString; result.Append(c); continue; }
            bool smart = c is '\u201c' or '\u201d';
            if (smart)
            {
                int next = i + 1;
                while (next < text.Length && char.IsWhiteSpace(text[next])) next++;
                // A curly quote outside a string always opens one; inside a string it closes only
                // when the next non-whitespace character ends the value (end of text, colon, comma
                // or closing bracket). For example, “a”: becomes "a": while an inner “hi” followed
                // by more text stays literal.
                if (!inString || next == text.Length || ":,}]".Contains(text[next])) { result.Append('"'); inString = !inString; continue; }
            }
            result.Append(c);
        }
        return result.ToString();
    }

    /// <summary>
    /// Indents two spaces per depth level; scalars and keys are emitted as source text, so key
    /// order and duplicate keys survive. Empty containers collapse to {} or [] with no newline.
    /// </summary>
    private static string Render(Node n, int depth, bool pretty)
    {
        if (n.Kind is not ('{' or '[')) return n.Raw;
        string[] parts = n.Kind == '{' ? n.Pairs.Select(p => p.Key + ": " + Render(p.Value, depth + 1, pretty)).ToArray() : n.Items.Select(x => Render(x, depth + 1, pretty)).ToArray();
        string close = n.Kind == '{' ? "}" : "]";
        return parts.Length == 0 ? n.Kind + close : n.Kind + "\n" + string.Join(",\n", parts.Select(x => new string(' ', (depth + 1) * 2) + x)) + "\n" + new string(' ', depth * 2) + close;
    }

    private static string RenderReference(Node n)
    {
        if (n.Kind == '{')
        {
            // Assigning into the dictionary keeps only the last value of a repeated key; keys
            // compare by exact code units after unescaping.
            var members = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var p in n.Pairs) members[Unquote(p.Key)] = RenderReference(p.Value);
            return "{" + string.Join(", ", members.Select(p => Quote(p.Key, true) + ": " + p.Value)) + "}";
        }
        if (n.Kind == '[') return "[" + string.Join(", ", n.Items.Select(RenderReference)) + "]";
        if (n.Kind == '"') return Quote(Unquote(n.Raw), true);
        // The literals true, false and null pass through unchanged.
        if (n.Kind != 'n') return n.Raw;
        // Numbers with no fraction or exponent are kept as written, except that -0 becomes 0.
        if (!n.Raw.Contains('.') && !n.Raw.Contains('e') && !n.Raw.Contains('E')) return n.Raw == "-0" ? "0" : n.Raw;
        double value = double.Parse(n.Raw, CultureInfo.InvariantCulture);
        if (!double.IsFinite(value)) throw new FormatException("Non-finite JSON number.");
        // A zero written in floating form keeps its sign, so -0.0e5 renders as -0.0.
        if (value == 0) return double.IsNegative(value) ? "-0.0" : "0.0";
        string sign = value < 0 ? "-" : "";
        var parts = Math.Abs(value).ToString("R", CultureInfo.InvariantCulture).ToLowerInvariant().Split('e');
        int decimalPoint = parts[0].IndexOf('.'); if (decimalPoint < 0) decimalPoint = parts[0].Length;
        // exponent is the power of ten of the first digit: for 1.5 it is 0, and for 1e+20 it is 1
        // + 20 - 1 = 20.
        int exponent = decimalPoint + (parts.Length == 2 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0) - 1;
        string digits = parts[0].Replace(".", "");
        // Strips leading zeros while lowering the exponent: 0.00012 starts as digits 000012 with
        // exponent 0 and ends as 12 with exponent -4. The loop terminates because zero was handled
        // above.
        while (digits[0] == '0') { digits = digits[1..]; exponent--; }
        digits = digits.TrimEnd('0');
        // Scientific form is used below 1e-4 or from 1e16 up, with at least two exponent digits,
        // so 1e20 renders as 1e+20.
        if (exponent is < -4 or >= 16)
            return sign + digits[0] + (digits.Length > 1 ? "." + digits[1..] : "") + "e" + (exponent < 0 ? "-" : "+") + Math.Abs(exponent).ToString("D2");
        int point = exponent + 1;
        // For 0.00012 the point is -3, which pads three zeros and gives 0.00012.
        if (point <= 0) return sign + "0." + new string('0', -point) + digits;
        // Whole values get .0 appended: 100.0 has digits 1 and point 3, giving 100.0.
        if (point >= digits.Length) return sign + digits + new string('0', point - digits.Length) + ".0";
        return sign + digits[..point] + "." + digits[point..];
    }

    /// <summary>
    /// Kind is '{' or '[' for containers, '"' for strings, 'l' for true/false/null and 'n' for
    /// numbers. Raw holds the source token for scalars, and Pairs keeps keys as raw quoted tokens
    /// in source order.
    /// </summary>
    private sealed record Node(char Kind, string Raw, List<Node> Items, List<(string Key, Node Value)> Pairs);
    private sealed class Parser(string text, bool trailingComma = false)
    {
        private int pos;
        private char Current => pos < text.Length ? text[pos] : '\0';
        private void White() { while (pos < text.Length && " \t\r\n".Contains(Current)) pos++; }
        /// <summary>
        /// Each token check skips the whitespace before it, so callers never skip whitespace
        /// themselves.
        /// </summary>
        private bool Take(char c) { White(); if (Current != c) return false; pos++; return true; }
        private void Need(char c) { if (!Take(c)) throw new FormatException("The value is not valid JSON."); }
        public Node Parse() { var n = Value(0); White(); if (pos != text.Length) throw new FormatException("Unexpected text after JSON."); return n; }
        private Node Value(int depth)
        {
            // Nesting deeper than 128 levels is rejected before recursing further.
            if (depth > 128) throw new FormatException("JSON nesting is too deep."); White();
            int start = pos; char c = Current;
            if (c is '[' or '{')
            {
                pos++; char close = c == '{' ? '}' : ']'; var items = new List<Node>(); var pairs = new List<(string, Node)>();
                // After each element, either the closer ends the loop or a comma is required.
                // Without trailingComma the loop condition stays true, so another element must
                // follow the comma; with it, a closer right after the comma also ends the loop.
                if (!Take(close)) do { if (c == '{') { White(); string key = StringToken(); Need(':'); pairs.Add((key, Value(depth + 1))); } else items.Add(Value(depth + 1)); if (Take(close)) break; Need(','); }
                    while (!trailingComma || !Take(close));
                return new Node(c, "", items, pairs);
            }
            if (c == '"') return new Node('"', StringToken(), new(), new());
            // Literals are matched by prefix only, so in text like truex the x is left to fail
            // later in the caller.
            foreach (var word in new[] { "true", "false", "null" }) if (text.AsSpan(pos).StartsWith(word.AsSpan())) { pos += word.Length; return new Node('l', word, new(), new()); }
            // The anchored pattern allows a single leading 0 only and needs digits after a point
            // or exponent marker; for 01 it takes only 0, and the 1 is rejected afterwards.
            var m = Regex.Match(text[pos..], @"\A-?(?:0|[1-9][0-9]*)(?:\.[0-9]+)?(?:[eE][+-]?[0-9]+)?");
            if (!m.Success) throw new FormatException("The value is not valid JSON.");
            pos += m.Length; return new Node('n', text[start..pos], new(), new());
        }
        private string StringToken()
        {
            // Returns the token with both quotes, validating escapes but not decoding them.
            int start = pos; if (Current != '"') throw new FormatException("JSON keys and strings require double quotes.");
            pos++;
            while (pos < text.Length)
            {
                char c = text[pos++]; if (c == '"') return text[start..pos];
                if (c < ' ') throw new FormatException("Control character in JSON string.");
                // A backslash as the final character exits to the unclosed-string error instead of
                // reading past the end.
                if (c == '\\' && pos == text.Length) break;
                if (c == '\\') { c = text[pos++]; if (c == 'u') { for (int i = 0; i < 4; i++) if (pos == text.Length || !Uri.IsHexDigit(text[pos++])) throw new FormatException("Invalid Unicode escape."); } else if (!"\"\\/bfnrt".Contains(c)) throw new FormatException("Invalid JSON escape."); }
            }
            throw new FormatException("Unclosed JSON string.");
        }
    }
}
