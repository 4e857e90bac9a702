// Stand-in for JsonFx 1.x (JsonFx.Json): only the members the project calls. The work is handed
// to Newtonsoft.Json; like JsonFx, public fields and readable properties are written and enums
// are written by name.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JsonFx.Json
{
    public class JsonWriterSettings
    {
        public bool PrettyPrint { get; set; }
    }

    public class JsonWriter : IDisposable
    {
        private readonly TextWriter _writer;
        private readonly JsonWriterSettings _settings;

        public JsonWriter(TextWriter writer) : this(writer, new JsonWriterSettings()) { }

        public JsonWriter(TextWriter writer, JsonWriterSettings settings)
        {
            _writer = writer;
            _settings = settings ?? new JsonWriterSettings();
        }

        public void Write(object value)
        {
            _writer.Write(ToJson(value, _settings.PrettyPrint));
            _writer.Flush();
        }

        public static string Serialize(object value) { return ToJson(value, false); }

        internal static string ToJson(object value, bool pretty)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                Formatting = pretty ? Formatting.Indented : Formatting.None,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            };
            settings.Converters.Add(new StringEnumConverter());
            return JsonConvert.SerializeObject(value, settings);
        }

        public void Dispose() { }
    }

    public class JsonReader
    {
        private readonly string _text;

        public JsonReader(string input) { _text = input ?? string.Empty; }
        public JsonReader(TextReader input) { _text = input.ReadToEnd(); }

        public T Deserialize<T>()
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(_text);
            }
            catch (JsonException e)
            {
                throw new JsonDeserializationException(e.Message, e, IndexOf(e));
            }
        }

        public object Deserialize(Type type)
        {
            try
            {
                return JsonConvert.DeserializeObject(_text, type);
            }
            catch (JsonException e)
            {
                throw new JsonDeserializationException(e.Message, e, IndexOf(e));
            }
        }

        /// <summary>The character index of the failure, from the line and position Newtonsoft reports.</summary>
        private int IndexOf(JsonException e)
        {
            int line = 0, position = 0;
            JsonReaderException re = e as JsonReaderException;
            Newtonsoft.Json.JsonSerializationException se = e as Newtonsoft.Json.JsonSerializationException;
            if (re != null) { line = re.LineNumber; position = re.LinePosition; }
            else if (se != null) { line = se.LineNumber; position = se.LinePosition; }
            int index = 0;
            for (int l = 1; l < line && index < _text.Length; l++)
            {
                int next = _text.IndexOf('\n', index);
                if (next < 0) break;
                index = next + 1;
            }
            return Math.Min(_text.Length, index + Math.Max(0, position - 1));
        }
    }

    public class JsonSerializationException : InvalidOperationException
    {
        public JsonSerializationException(string message) : base(message) { }
        public JsonSerializationException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class JsonDeserializationException : JsonSerializationException
    {
        private readonly int _index;

        public JsonDeserializationException(string message, int index) : base(message) { _index = index; }
        public JsonDeserializationException(string message, Exception innerException, int index) : base(message, innerException) { _index = index; }

        public int Index { get { return _index; } }

        /// <summary>Line and column (both from 1) of the failure in the given source text.</summary>
        public void GetLineAndColumn(string source, out int line, out int col)
        {
            line = 1;
            col = 1;
            if (source == null) return;
            for (int i = 0; i < _index && i < source.Length; i++)
            {
                if (source[i] == '\n') { line++; col = 1; }
                else col++;
            }
        }
    }
}
