// Stands in for Hp.CdmTelemetry.TelemetryFactory (the outside CDM telemetry library, not available here):
// collects int-keyed event properties on top of the incoming job JSON and writes them out as one JSON event.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Hp.CdmTelemetry
{
    public class TelemetryFactory
    {
        private JObject _Source = new JObject();
        private readonly List<string> _Messages = new List<string>();
        private readonly Dictionary<string, object> _Current = new Dictionary<string, object>();
        private readonly Dictionary<string, List<object>> _Arrays = new Dictionary<string, List<object>>();

        /// <summary>
        /// Takes the incoming job event as the base of the event; invalid JSON is reported in the
        /// validation messages.
        /// </summary>
        public void InitUpdatefromJsonData(TelemetryConstants.EventCategory category, string json, bool isDriverEvent)
        {
            try
            {
                _Source = JObject.Parse(json ?? "{}");
            }
            catch (JsonException e)
            {
                _Messages.Add(category + ": " + e.Message);
            }
        }

        public void Set(int property, object value)
        {
            _Current[Name(property)] = value;
        }

        /// <summary>The properties set since the last commit become one record of the array.</summary>
        public void AppendArray(int property)
        {
            AppendArray(property, new Dictionary<string, object>(_Current));
            _Current.Clear();
        }

        public void AppendArray(int property, Dictionary<int, object> item)
        {
            AppendArray(property, Named(item));
        }

        public void Append(int property, Dictionary<int, object> item)
        {
            AppendArray(property, Named(item));
        }

        public string GetTelemetryDataAsJsonString(TelemetryConstants.EventCategory category, out IList<string> messages)
        {
            messages = new List<string>(_Messages);
            return GetTelemetryDataAsJsonString(category);
        }

        public string GetTelemetryDataAsJsonString(TelemetryConstants.EventCategory category)
        {
            JObject result = (JObject)_Source.DeepClone();
            result["eventCategory"] = category.ToString();
            foreach (var pair in _Current)
            {
                result[pair.Key] = pair.Value == null ? JValue.CreateNull() : JToken.FromObject(pair.Value);
            }
            foreach (var pair in _Arrays)
            {
                result[pair.Key] = JArray.FromObject(pair.Value);
            }
            return result.ToString(Formatting.None);
        }

        private void AppendArray(int property, Dictionary<string, object> item)
        {
            List<object> list;
            if (!_Arrays.TryGetValue(Name(property), out list))
            {
                list = _Arrays[Name(property)] = new List<object>();
            }
            list.Add(item);
        }

        private static Dictionary<string, object> Named(Dictionary<int, object> item)
        {
            var named = new Dictionary<string, object>();
            foreach (var pair in item)
            {
                named[Name(pair.Key)] = pair.Value is Enum ? pair.Value.ToString() : pair.Value;
            }
            return named;
        }

        private static string Name(int property)
        {
            return ((TelemetryConstants.EventProperty)property).ToString();
        }
    }
}
