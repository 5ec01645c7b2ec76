/*
 * Stores settings as JSON text, one entry per type, and leaves where the text lives to subclasses
 * through ReadTextAsync and WriteTextAsync. Missing text loads as a fresh defaulted object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lanvalor.SS2_Win.Common.Settings
{
    public abstract class JsonSettingsProvider : ISettingsProvider, ILogEnabled
    {
        /// <summary>
        /// Enums are written as names, and nulls and default values are left out on save. On load,
        /// members that were left out are refilled with their defaults.
        /// </summary>
        static readonly JsonSerializerSettings _serializeSetting = new JsonSerializerSettings
        {
            Converters = new List<JsonConverter>
            {
                new StringEnumConverter { CamelCaseText = false }
            },
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore | DefaultValueHandling.Populate,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        protected abstract Task<string> ReadTextAsync(string key);

        protected abstract Task WriteTextAsync(string key, string contents);

        /// <summary>
        /// For example, ViewSettings becomes viewsettings, then views.
        /// </summary>
        protected virtual string GetKey(Type type)
            => type.Name.ToLower().Replace("setting", "");

        /// <summary>
        /// Deserializing an empty object makes every member take its default, including
        /// DefaultValue attributes through Populate.
        /// </summary>
        public static T CreateAllDefault<T>()
            => JsonConvert.DeserializeObject<T>("{}", _serializeSetting);

        public T CreateNew<T>()
            => CreateAllDefault<T>();

        public async Task<T> LoadAsync<T>()
        {
            Type type = typeof(T);
            string contents = await ReadTextAsync(GetKey(type));

            // This also catches a null result from ReadTextAsync.
            if (string.IsNullOrEmpty(contents))
            {
                this.LogDebug("Create new.");
                return CreateNew<T>();
            }

            return JsonConvert.DeserializeObject<T>(contents, _serializeSetting);
        }

        public Task SaveAsync<T>(T settings)
        {
            Type type = typeof(T);
            string contents = JsonConvert.SerializeObject(settings, _serializeSetting);

            return WriteTextAsync(GetKey(type), contents);
        }
    }
}
