/*
 * Implements a string-keyed bag that stores any object as given and converts values when they are
 * read, not when they are written. Query<T> and its typed wrappers pass stored values through
 * ConvertTo. ConvertTo accepts values in their JSON-read form (JToken, List<object>, int, long,
 * double) as well as already-typed ones. ToJson and FromJson round trip the whole bag through
 * Json.NET with the shared Settings, and CopyData uses that round trip as a deep copy.
 * DDataJsonConverter makes a DData nested anywhere serialize as a plain JSON object and read back
 * through the same conversion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ETModel
{
    /// <summary>
    /// 动态数据：以字符串为键的值表，消息参数、回复与存档都用它
    /// </summary>
    [JsonConverter(typeof(DDataJsonConverter))]
    public class DData : Dictionary<string, object>
    {
        public DData()
        {
        }

        public DData(int capacity) : base(capacity)
        {
        }

        public DData(IDictionary<string, object> other)
        {
            if (other == null)
            {
                return;
            }
            foreach (KeyValuePair<string, object> pair in other)
            {
                this[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Reads alternating key/value pairs, and keys go through ToString. A trailing key with no
        /// value is skipped, so ("a", 1, "b") stores only a = 1. A single int argument, as in new
        /// DData(5), picks the capacity constructor instead.
        /// </summary>
        public DData(params object[] keyValues)
        {
            for (int i = 0; i + 1 < keyValues.Length; i += 2)
            {
                this[keyValues[i].ToString()] = keyValues[i + 1];
            }
        }

        /// <summary>
        /// Hides Dictionary.Add so that a repeated key overwrites instead of throwing. Calls made
        /// through a base-class or interface reference still reach the original Add.
        /// </summary>
        public new void Add(string key, object value)
        {
            this[key] = value;
        }

        #region 写入

        public void Set(string key, object value) => this[key] = value;

        public void Set<T>(string key, T value) => this[key] = value;

        public void SetInt(string key, int value) => this[key] = value;

        public void SetLong(string key, long value) => this[key] = value;

        public void SetString(string key, string value) => this[key] = value;

        public void SetBoolean(string key, bool value) => this[key] = value;

        public void SetFix64(string key, Fix64 value) => this[key] = value;

        public void SetData(string key, DData value) => this[key] = value;

        public int AddInt(string key, int value)
        {
            // A missing or null key counts as 0, so AddInt("x") on an empty bag stores and returns
            // 1. The sum is stored back as int even when the old value was a long or Fix64.
            int result = this.QueryInt(key) + value;
            this[key] = result;
            return result;
        }

        public int AddInt(string key) => this.AddInt(key, 1);

        public long AddLong(string key, long value)
        {
            long result = this.QueryLong(key) + value;
            this[key] = result;
            return result;
        }

        public Fix64 PlusFix64(string key, Fix64 value) => this.AddFix64(key, value);

        public Fix64 AddFix64(string key, Fix64 value)
        {
            Fix64 result = this.QueryFix64(key) + value;
            this[key] = result;
            return result;
        }

        #endregion

        #region 读取

        public object Query(string key)
        {
            return this.TryGetValue(key, out object value) ? value : null;
        }

        public T Query<T>(string key, T defaultValue = default)
        {
            // Absent keys and stored nulls both yield defaultValue. A value that cannot be
            // converted does not fall back to the default; the exception from ConvertTo
            // propagates.
            if (!this.TryGetValue(key, out object value) || value == null)
            {
                return defaultValue;
            }
            return ConvertTo<T>(value);
        }

        public int QueryInt(string key, int defaultValue = 0) => this.Query(key, defaultValue);

        public long QueryLong(string key, long defaultValue = 0) => this.Query(key, defaultValue);

        public float QueryFloat(string key, float defaultValue = 0) => this.Query(key, defaultValue);

        public bool QueryBoolean(string key, bool defaultValue = false) => this.Query(key, defaultValue);

        public string QueryString(string key, string defaultValue = null) => this.Query(key, defaultValue);

        public Fix64 QueryFix64(string key, Fix64 defaultValue = default) => this.Query(key, defaultValue);

        public Fix3 QueryFix3(string key) => this.Query<Fix3>(key);

        public T QueryEnum<T>(string key) where T : struct, Enum => this.Query<T>(key);

        public DData QueryData(string key) => this.Query<DData>(key);

        public List<T> QueryList<T>(string key) => this.Query<List<T>>(key);

        public List<DData> QueryDataList(string key, bool create = false)
        {
            // When the stored value is already a List<DData>, that same instance is returned and
            // edits to it land in the bag. Other stored forms come back as a newly converted list
            // whose edits are not kept. Only a list created because create is true is stored back.
            List<DData> list = this.QueryList<DData>(key);
            if (list == null && create)
            {
                list = new List<DData>();
                this[key] = list;
            }
            return list;
        }

        public List<int> QueryIntList(string key) => this.QueryList<int>(key);

        public int[] QueryIntArray(string key) => this.Query<int[]>(key);

        public int[] QueryIntArray(string key, bool create)
        {
            int[] array = this.QueryIntArray(key);
            if (array == null && create)
            {
                // Storing the empty array makes later reads of this key return that same instance.
                // Its length is fixed, so growing it means storing a new array.
                array = new int[0];
                this[key] = array;
            }
            return array;
        }

        public List<long> QueryLongList(string key) => this.QueryList<long>(key);

        public List<string> QueryStringList(string key) => this.QueryList<string>(key);

        public List<bool> QueryBooleanList(string key) => this.QueryList<bool>(key);

        #endregion

        #region 转换

        /// <summary>
        /// 把存入的值（或从 JSON/字节读回的值）转换成要求的类型
        /// </summary>
        public static T ConvertTo<T>(object value)
        {
            return (T)ConvertTo(value, typeof(T));
        }

        public static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                // Null maps to the type's default: 0 for numbers, false for bool, default Fix64,
                // and null for reference types.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                // A value of the right type is returned as is, so mutable values such as lists and
                // DData are shared, not copied.
                return value;
            }
            if (value is JToken token)
            {
                return FromToken(token, type);
            }
            if (type == typeof(DData) && value is IDictionary<string, object> dict)
            {
                return new DData(dict);
            }
            if (type == typeof(Fix64))
            {
                // Integral inputs convert via long and all others via double with invariant
                // culture, so a string such as "1.5" parses the same in any locale.
                if (value is int || value is long || value is short || value is byte)
                {
                    return (Fix64)Convert.ToInt64(value);
                }
                return (Fix64)Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            if (value is Fix64 fix)
            {
                // For Fix64 sources, float and double read its values directly and bool means
                // non-zero. Any other target continues below with long_value as the value to
                // convert.
                if (type == typeof(float))
                {
                    return fix.flt_value;
                }
                if (type == typeof(double))
                {
                    return (double)fix;
                }
                value = type == typeof(bool) ? fix != Fix64.zero : (object)fix.long_value;
            }
            if (type.IsEnum)
            {
                // Enum targets accept a member name, matched case-sensitively by Enum.Parse, or
                // any number.
                return value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, Convert.ToInt64(value));
            }
            if (value is Enum)
            {
                // Enum sources become their underlying number, so an enum read as a string gives
                // digits, not the member name.
                value = Convert.ToInt64(value);
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (type == typeof(bool) && value is string text)
            {
                // "1" and case-insensitive "true" read as true; "0", "false" and any unparsable
                // text read as false.
                return text == "1" || bool.TryParse(text, out bool b) && b;
            }
            if (type.IsPrimitive && value is IConvertible)
            {
                if (value is double || value is float)
                {
                    double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    // Floating input to an integral target is truncated toward zero first, so 2.7
                    // becomes 2 and -2.7 becomes -2. Convert.ChangeType alone would round 2.7 to
                    // 3. Values out of the target's range still throw from ChangeType.
                    if (type != typeof(float) && type != typeof(double) && type != typeof(bool))
                    {
                        d = Math.Truncate(d);
                    }
                    return Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
                }
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            if (value is IEnumerable items && !(value is string) && !(value is IDictionary))
            {
                // Sequences other than strings and dictionaries are rebuilt element by element
                // when the target is an array or a generic type whose first argument is the
                // element type. For example, a List<object> of ints can be read as int[]. If the
                // built List<T> does not fit the target, control falls through to the JSON round
                // trip.
                Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
                if (element != null)
                {
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (object item in items)
                    {
                        list.Add(ConvertTo(item, element));
                    }
                    if (type.IsArray)
                    {
                        Array array = Array.CreateInstance(element, list.Count);
                        list.CopyTo(array, 0);
                        return array;
                    }
                    if (type.IsAssignableFrom(list.GetType()))
                    {
                        return list;
                    }
                }
            }
            // As a last resort, the value is serialized to a JToken and read back as the target
            // with the shared converters. This covers plain classes and, for example, a Fix3 held
            // as a list of three numbers.
            return JToken.FromObject(value, Serializer).ToObject(type, Serializer);
        }

        private static object FromToken(JToken token, Type type)
        {
            if (token.Type == JTokenType.Null)
            {
                return ConvertTo(null, type);
            }
            if (type == typeof(DData) || type == typeof(object))
            {
                // DData and object targets both use the untyped reader, so a JSON object becomes a
                // DData and nested values take the int, long, double or List<object> forms.
                return FromToken(token);
            }
            if (type == typeof(Fix64))
            {
                // Integer tokens go through long and all others through double, matching the Fix64
                // branch of ConvertTo.
                return token.Type == JTokenType.Integer ? (Fix64)token.Value<long>() : (Fix64)token.Value<double>();
            }
            // List<T> is built here so that each element gets the same typed conversion, for
            // example nested objects in a List<DData> become DData.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && token is JArray array)
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JToken item in array)
                {
                    list.Add(FromToken(item, element));
                }
                return list;
            }
            return token.ToObject(type, Serializer);
        }

        /// <summary>
        /// JSON 读回的值：对象成为 DData，数组成为 List，整数在 int 范围内成为 int（否则 long），小数成为 double
        /// </summary>
        private static object FromToken(JToken token)
        {
            switch (token)
            {
                case JObject obj:
                    DData data = new DData(obj.Count);
                    foreach (KeyValuePair<string, JToken> pair in obj)
                    {
                        data[pair.Key] = FromToken(pair.Value);
                    }
                    return data;
                case JArray array:
                    return array.Select(FromToken).ToList();
                case JValue value when value.Type == JTokenType.Integer:
                    long number = Convert.ToInt64(value.Value);
                    // Integers that fit int are stored as int and larger ones as long, so 5
                    // becomes int 5 and 3000000000 becomes long. Read numbers through the typed
                    // Query methods, because a direct cast of a boxed long to int throws.
                    return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
                case JValue value:
                    // Remaining scalars keep the type Json.NET gives them, such as double, string
                    // or bool, and JSON null stays null.
                    return value.Value;
                default:
                    return token.ToString();
            }
        }

        #endregion

        #region 复制与序列化

        public DData CopyData()
        {
            // Makes a deep copy by JSON round trip, so the copy holds JSON-read forms. A Fix64
            // comes back as a double and a Fix3 as a list of three doubles, and typed Query calls
            // turn them back.
            return FromJson(this.ToJson());
        }

        /// <summary>
        /// 把 other 的各项写入本数据（deep 时先复制一份）
        /// </summary>
        public void CopyDeeply(DData other, bool deep)
        {
            // Writes over existing entries: keys present only in this bag stay, and keys present
            // in both take other's value. Without deep, mutable values are shared with other.
            // other must not be null.
            foreach (KeyValuePair<string, object> pair in deep ? other.CopyData() : other)
            {
                this[pair.Key] = pair.Value;
            }
        }

        public string ToJson()
        {
            // The class-level JsonConverter attribute routes the root through DDataJsonConverter.
            // Settings adds the Fix64 and Fix3 converters for nested values and skips references
            // that loop back into an object being written.
            return JsonConvert.SerializeObject(this, Formatting.None, Settings);
        }

        public override string ToString() => this.ToJson();

        public static DData FromJson(string json)
        {
            // Null, empty or whitespace text gives an empty bag. A JSON object gives a DData and
            // the literal null gives null; any other root fails the cast.
            if (string.IsNullOrWhiteSpace(json))
            {
                return new DData();
            }
            return (DData)FromToken(JToken.Parse(json), typeof(DData));
        }

        public byte[] ToBytes() => Encoding.UTF8.GetBytes(this.ToJson());

        public static DData FromBytes(byte[] bytes)
        {
            // Null bytes give null rather than an empty bag. Bytes are decoded as UTF-8, matching
            // ToBytes.
            return bytes == null ? null : FromJson(Encoding.UTF8.GetString(bytes));
        }

        /// <summary>
        /// Shared by ToJson and Serializer. It must stay declared above Serializer, because static
        /// initializers run in textual order and Serializer reads it.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new Fix64JsonConverter(), new Fix3JsonConverter() },
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        private static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        #endregion
    }

    public class DDataJsonConverter : JsonConverter<DData>
    {
        public override void WriteJson(JsonWriter writer, DData value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, object> pair in value)
            {
                writer.WritePropertyName(pair.Key);
                // Each value goes through the calling serializer, so its converters apply to
                // nested DData, Fix64 and Fix3 values.
                serializer.Serialize(writer, pair.Value);
            }
            writer.WriteEndObject();
        }

        public override DData ReadJson(JsonReader reader, Type objectType, DData existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Reads through ConvertTo, so nested data gets the same int, long, double and List
            // forms as FromJson, and a JSON null yields null.
            return DData.ConvertTo<DData>(JToken.Load(reader));
        }
    }

    public class Fix64JsonConverter : JsonConverter<Fix64>
    {
        public override void WriteJson(JsonWriter writer, Fix64 value, JsonSerializer serializer)
        {
            // Written as a JSON number through double, and read back through double whether the
            // token is an integer or a float.
            writer.WriteValue((double)value);
        }

        public override Fix64 ReadJson(JsonReader reader, Type objectType, Fix64 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return (Fix64)Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
        }
    }

    public class Fix3JsonConverter : JsonConverter<Fix3>
    {
        public override void WriteJson(JsonWriter writer, Fix3 value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            writer.WriteValue((double)value.x);
            writer.WriteValue((double)value.y);
            writer.WriteValue((double)value.z);
            writer.WriteEndArray();
        }

        public override Fix3 ReadJson(JsonReader reader, Type objectType, Fix3 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Expects an array of at least three numbers in x, y, z order, the layout WriteJson
            // produces; extra elements are ignored.
            JArray array = JArray.Load(reader);
            return new Fix3((Fix64)array[0].Value<double>(), (Fix64)array[1].Value<double>(), (Fix64)array[2].Value<double>());
        }
    }
}
