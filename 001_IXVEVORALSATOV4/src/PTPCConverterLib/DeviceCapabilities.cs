using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace IXVEVO.RALSATO.V4.PTPCConverterLib
{
    /// <summary>
    /// Turns the device caps (a flat JSON object of strings, plus the device property bag in the
    /// same form) into PC and PT edits through the JsonCap2PC mapping. Each mapping entry
    /// <c>&lt;Cap key="jsonKey" [value="v"]&gt;</c> applies when the device reports that key (with
    /// that value, if one is given). Its children are EnableFeature (name), EnableOption (feature,
    /// option), ParamProperty (param, property, value), OptionProperty (option="Feature/Option",
    /// property, type, value), TicketProperty (property, sub, type, value), Default (feature,
    /// option) and AutoAdjust (if="Feature=Option", feature, option). "{value}" in an attribute
    /// stands for the device's value.
    /// </summary>
    internal class DeviceCapabilities
    {
        #region Fields
        private readonly XElement _DeviceCap2PC;
        private Dictionary<string, string> _DevCaps;
        #endregion

        public DeviceCapabilities(XElement deviceCap2PC)
        {
            _DeviceCap2PC = deviceCap2PC;
        }

        /// <summary>
        /// Reads the device caps JSON and the property bag; the JSON wins on a shared key. Returns
        /// false when either is not a flat JSON object.
        /// </summary>
        public bool Initialize(string devCapsJson, string devicePropertyBag)
        {
            _DevCaps = new Dictionary<string, string>();
            try
            {
                foreach (string json in new[] { devCapsJson, devicePropertyBag })
                {
                    if (string.IsNullOrEmpty(json)) continue;
                    foreach (KeyValuePair<string, string> kv in JsonConvert.DeserializeObject<Dictionary<string, string>>(json))
                    {
                        if (!_DevCaps.ContainsKey(kv.Key)) _DevCaps.Add(kv.Key, kv.Value);
                    }
                }
            }
            catch (Exception)
            {
                _DevCaps = null;
            }
            return _DevCaps != null;
        }

        /// <summary>
        /// Collects the edits of every matching mapping entry. The out values are never null;
        /// returns false when there is no mapping or the device data could not be read.
        /// </summary>
        public bool GetDevCaps(out NameValueCollection enabledFeatureSets,
                               out List<KeyValuePair<string, KeyValuePair<string, string>>> paramSets,
                               out List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>> optionSets,
                               out List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>> propertySets,
                               out Dictionary<string, string> defaultSets,
                               out List<KeyValuePair<string, KeyValuePair<string, string>>> autoAdjustSets)
        {
            enabledFeatureSets = new NameValueCollection();
            paramSets = new List<KeyValuePair<string, KeyValuePair<string, string>>>();
            optionSets = new List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>>();
            propertySets = new List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>>();
            defaultSets = new Dictionary<string, string>();
            autoAdjustSets = new List<KeyValuePair<string, KeyValuePair<string, string>>>();
            if (_DevCaps == null || _DeviceCap2PC == null)
            {
                return false;
            }

            foreach (XElement cap in _DeviceCap2PC.Elements("Cap"))
            {
                string value;
                if (!_DevCaps.TryGetValue((string)cap.Attribute("key") ?? "", out value)) continue;
                string match = (string)cap.Attribute("value");
                if (match != null && match != value) continue;

                foreach (XElement e in cap.Elements())
                {
                    Func<string, string> a = n => ((string)e.Attribute(n) ?? "").Replace("{value}", value ?? "");
                    switch (e.Name.LocalName)
                    {
                        case "EnableFeature":
                            // Set(key, null) gives GetValues == [null], which enables every option.
                            enabledFeatureSets.Set(a("name"), null);
                            break;
                        case "EnableOption":
                            enabledFeatureSets.Add(a("feature"), a("option"));
                            break;
                        case "ParamProperty":
                            paramSets.Add(Pair(a("param"), Pair(a("property"), a("value"))));
                            break;
                        case "OptionProperty":
                            optionSets.Add(Pair(a("option"), Pair(a("property"), Pair(a("type"), a("value")))));
                            break;
                        case "TicketProperty":
                            propertySets.Add(Pair(a("property"), Pair(a("sub"), Pair(a("type"), a("value")))));
                            break;
                        case "Default":
                            defaultSets[a("feature")] = a("option");
                            break;
                        case "AutoAdjust":
                            autoAdjustSets.Add(Pair(a("if"), Pair(a("feature"), a("option"))));
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>GetDevCaps without the default sets.</summary>
        public bool GetDevCaps2(out NameValueCollection enabledFeatureSets,
                                out List<KeyValuePair<string, KeyValuePair<string, string>>> paramSets,
                                out List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>> optionSets,
                                out List<KeyValuePair<string, KeyValuePair<string, KeyValuePair<string, string>>>> propertySets,
                                out List<KeyValuePair<string, KeyValuePair<string, string>>> autoAdjustSets)
        {
            return GetDevCaps(out enabledFeatureSets, out paramSets, out optionSets, out propertySets, out _, out autoAdjustSets);
        }

        /// <summary>
        /// Groups raw ("CondFeature=CondOption", (feature, option)) entries into rules of one
        /// condition and its actions, in first-seen order. Returns true when a rule came out.
        /// </summary>
        public bool GetAutoAdjustSet(List<KeyValuePair<string, KeyValuePair<string, string>>> autoAdjustSets,
            out List<KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>> autoAdjustmentSets)
        {
            autoAdjustmentSets = new List<KeyValuePair<KeyValuePair<string, string>, IEnumerable<KeyValuePair<string, string>>>>();
            foreach (KeyValuePair<string, KeyValuePair<string, string>> raw in autoAdjustSets ?? Enumerable.Empty<KeyValuePair<string, KeyValuePair<string, string>>>())
            {
                string[] condition = raw.Key.Split(new[] { '=' }, 2);
                if (condition.Length < 2) continue;
                KeyValuePair<string, string> key = Pair(condition[0], condition[1]);
                int i = autoAdjustmentSets.FindIndex(x => x.Key.Equals(key));
                if (i < 0)
                {
                    autoAdjustmentSets.Add(Pair(key, (IEnumerable<KeyValuePair<string, string>>)new List<KeyValuePair<string, string>>()));
                    i = autoAdjustmentSets.Count - 1;
                }
                ((List<KeyValuePair<string, string>>)autoAdjustmentSets[i].Value).Add(raw.Value);
            }
            return autoAdjustmentSets.Count > 0;
        }

        private static KeyValuePair<TKey, TValue> Pair<TKey, TValue>(TKey key, TValue value)
        {
            return new KeyValuePair<TKey, TValue>(key, value);
        }
    }
}
