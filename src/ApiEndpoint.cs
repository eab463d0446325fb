/*
 * Describes one API endpoint as a record with a name, method, path, note and parameter array;
 * values are set by the constructor and afterwards only by init accessors.
 */
namespace EnDecrypt.Core
{
    /// <summary>
    /// Record equality compares Parameters by array reference, so two endpoints with equal but
    /// separate parameter arrays are unequal.
    /// </summary>
    public record ApiEndpoint
    {
        public ApiEndpoint(string name, string method, string path, string note, ApiParameter[] parameters)
        {
            Name       = name;
            Method     = method;
            Path       = path;
            Note       = note;
            Parameters = parameters;
        }

        public string Name { get; init; }

        public string Method { get; init; }

        public string Path { get; init; }

        public string Note { get; init; }

        public ApiParameter[] Parameters { get; init; }

        /// <summary>
        /// Returns only Name, replacing the record's generated listing of every property.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Enables tuple-style deconstruction in constructor order, e.g. var (name, method, path,
        /// note, parameters) = endpoint.
        /// </summary>
        public void Deconstruct(out string name, out string method, out string path, out string note, out ApiParameter[] parameters)
        {
            name       = Name;
            method     = Method;
            path       = Path;
            note       = Note;
            parameters = Parameters;
        }
    }
}
