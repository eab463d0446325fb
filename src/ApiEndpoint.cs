using System;

namespace EnDecrypt.Core
{
    /// <summary>
    /// Record equality compares the five backing fields and the runtime type; a derived record
    /// never equals a base one.
    /// </summary>
    public record ApiEndpoint : IEquatable<ApiEndpoint>
    {
        private readonly         string          _name;
        private readonly         string          _method;
        private readonly         string          _path;
        private readonly         string          _note;
        /// <summary>
        /// Equality compares this array by reference, so two endpoints with equal but separate
        /// parameter arrays are not equal.
        /// </summary>
        private readonly         ApiParameter[]  _parameters;
        public ApiEndpoint(string name, string method, string path, string note, ApiParameter[] parameters)
        {
            _name       = name;
            _method     = method;
            _path       = path;
            _note       = note;
            _parameters = parameters;
        }

        public string Name
        {
            get => _name;
            init => _name = value;
        }

        public string Method
        {
            get => _method;
            init => _method = value;
        }

        public string Path
        {
            get => _path;
            init => _path = value;
        }

        public string Note
        {
            get => _note;
            init => _note = value;
        }

        public ApiParameter[] Parameters
        {
            get => _parameters;
            init => _parameters = value;
        }

        /// <summary>
        /// Replaces the record's generated member listing, so the text form is just the name, null
        /// when the name is null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Without a primary constructor the record gets no generated Deconstruct; this one
        /// supplies positional deconstruction.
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
