/*
 * Describes a device through header values plus trees of parameters and controls. It is
 * serializable with protobuf-net through the numbered members, or can be built from XML by
 * Deserialize. Parsing expects a root with DeviceHeader, DeviceParameters and DeviceControls
 * children. Group elements become group nodes recursively, leaf elements become parameter or
 * control nodes, and unknown element names are skipped. After Parameters is set,
 * HookParameterChangedEvents relays each leaf parameter's change through this object's own event,
 * and GetParameter searches the same tree by key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using ProtoBuf;

namespace Milabex.Devices
{
    [ProtoContract]
    public class DeviceSpecification
    {
        /// <summary>
        /// Raised with this specification as sender and the parameter's own event arguments.
        /// Nothing is relayed until HookParameterChangedEvents has run.
        /// </summary>
        public event EventHandler<DeviceParameterChangedEventArgs> ParameterChanged;

        [ProtoMember(1)]
        public string DeviceName { get; set; }
        [ProtoMember(2)]
        public string DeviceId { get; set; }
        /// <summary>
        /// Read with int.Parse, so a non-numeric header value throws FormatException.
        /// </summary>
        [ProtoMember(3)]
        public int MinimumProtocolVersionSupported { get; set; }
        [ProtoMember(4)]
        public IEnumerable<DeviceParameterNode> Parameters { get; set; }
        [ProtoMember(5)]
        public IEnumerable<DeviceControlNode> Controls { get; set; }

        public DeviceSpecification()
        {
        }

        /// <summary>
        /// First throws InvalidOperationException if DeviceHeader, DeviceParameters or
        /// DeviceControls is missing. Parameters is replaced, so any earlier event hooks stay on
        /// the old parameter objects.
        /// </summary>
        public void Deserialize(Stream sourceStream)
        {
            var document = XDocument.Load(sourceStream);
            var documentElement = document.Root;
            DeserializeHeader(documentElement);

            // The string converts to an XName with no namespace, so only unqualified element names
            // match.
            var parametersElement = documentElement.Elements().Where(e => e.Name == "DeviceParameters").First();
            Parameters = DeserializeParameters(parametersElement);

            var controlsElement = documentElement.Elements().Where(e => e.Name == "DeviceControls").First();
            Controls = DeserializeControls(controlsElement);
        }

        private void DeserializeHeader(XElement root)
        {
            var header = root.Elements().Where(e => e.Name == "DeviceHeader").First();
            // Each header field is the text content of its child element.
            DeviceName = header.Elements().Where(e => e.Name == "DeviceName").First().Value;
            DeviceId = header.Elements().Where(e => e.Name == "DeviceId").First().Value;
            MinimumProtocolVersionSupported = int.Parse( header.Elements().Where(e => e.Name == "MinimumProtocolVersionSupported").First().Value);
        }

        /// <summary>
        /// Unrecognised element names are skipped silently. Each group recurses into its own
        /// children, so nesting depth is unlimited.
        /// </summary>
        private IEnumerable<DeviceControlNode> DeserializeControls(XElement root)
        {
            var nodes = new List<DeviceControlNode>();
            foreach (var element in root.Elements())
            {
                var name = element.Name.ToString();
                switch (name)
                {
                    case "OutputAnalogue":
                        // Key is required here: a missing Key attribute makes Attribute return
                        // null and throws NullReferenceException. Groups use ?. and get null
                        // instead.
                        var controlInstance = new DeviceOutputAnalogueControl()
                        {
                            Key = element.Attribute("Key").Value,
                            Properties = DeserializeProperties(element)
                        };
                        nodes.Add(controlInstance);
                        break;

                    case "DeviceControlGroup":
                        var groupNode = new DeviceControlGroup()
                        {
                            Key = element.Attribute("Key")?.Value,
                            Name = element.Attribute("Name")?.Value,
                            Children = DeserializeControls(element)
                        };
                        nodes.Add(groupNode);
                        break;
                }
            }
            return nodes;
        }

        /// <summary>
        /// Same shape as DeserializeControls, with DeviceParameter leaves and DeviceParameterGroup
        /// groups.
        /// </summary>
        private IEnumerable<DeviceParameterNode> DeserializeParameters(XElement root)
        {
            var nodes = new List<DeviceParameterNode>();
            foreach (var element in root.Elements())
            {
                var name = element.Name.ToString();
                switch (name)
                {
                    case "DeviceParameter":
                        // Example: an element DeviceParameter with Key="Gain" and Value="3" and no
                        // children gives Key "Gain", Properties holding both attributes,
                        // ListValues null, and SerializedValue "3".
                        var parameterInstance = new DeviceParameter()
                        {
                            Key = element.Attribute("Key").Value,
                            Properties = DeserializeProperties(element),
                            Triggers = DeserializeTriggers(element),
                            ListValues = DeserializeListValues(element),
                            SerializedValue = GetParameterValue(element),
                        };
                        nodes.Add(parameterInstance);
                        break;

                    case "DeviceParameterGroup":
                        var groupNode = new DeviceParameterGroup()
                        {
                            Key = element.Attribute("Key")?.Value,
                            Name = element.Attribute("Name")?.Value,
                            Children = DeserializeParameters(element)
                        };
                        nodes.Add(groupNode);
                        break;
                }
            }
            return nodes;
        }

        /// <summary>
        /// A missing Value attribute yields an empty string, never null.
        /// </summary>
        private string GetParameterValue(XElement element)
        {
            if (element.Attribute("Value") != null)
            {
                return element.Attribute("Value").Value;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Each call adds another subscription per parameter, so calling it twice makes
        /// ParameterChanged fire twice for each change.
        /// </summary>
        public void HookParameterChangedEvents()
        {
            if (Parameters != null)
            {
                foreach (var child in Parameters)
                {
                    HookParameterChangedEvents(child);
                }
            }
        }

        private void HookParameterChangedEvents(DeviceParameterNode deviceParameterNode)
        {
            // Any node that is not a DeviceParameter is cast to DeviceParameterGroup. Nodes built
            // by Deserialize are always one of those two types.
            if (deviceParameterNode is DeviceParameter)
            {
                (deviceParameterNode as DeviceParameter).ParameterChanged += DeviceParameter_ParameterChanged;
            }
            else // must be a group
            {
                foreach (var child in (deviceParameterNode as DeviceParameterGroup).Children)
                {
                    HookParameterChangedEvents(child);
                }
            }
        }

        /// <summary>
        /// Depth-first search in document order, so with duplicate keys the first match wins.
        /// Returns null when Parameters is null or no key matches.
        /// </summary>
        public DeviceParameter GetParameter(string key)
        {
            if (Parameters == null)
            {
                return null;
            }
            foreach (var child in Parameters)
            {
                var parameter = GetParameter(child, key);
                if (parameter != null)
                {
                    return parameter;
                }
            }
            return null;
        }

        private DeviceParameter GetParameter(DeviceParameterNode node, string key)
        {
            if (node is DeviceParameterGroup)
            {
                foreach (var child in (node as DeviceParameterGroup).Children)
                {
                    var parameter = GetParameter(child, key);
                    if (parameter != null)
                    {
                        return parameter;
                    }
                }
            }
            else if (node is DeviceParameter)
            {
                var targetParameter = (node as DeviceParameter);
                // String equality here is ordinal and case-sensitive.
                if (targetParameter.Key == key)
                {
                    return targetParameter;
                }
            }
            return null;
        }

        private void DeviceParameter_ParameterChanged(object sender, DeviceParameterChangedEventArgs e)
        {
            // With no subscribers, a parameter change is dropped here.
            if (ParameterChanged != null)
            {
                ParameterChanged.Invoke(this, e);
            }
        }

        private IEnumerable<DeviceParameterListValue> DeserializeListValues(XElement element)
        {
            // The Select below is lazy, so a ListValue missing Key or Name throws only when
            // ListValues is enumerated. The projection also reruns on every enumeration, producing
            // new objects each time.
            var listValuesElement = element.Elements().Where(e => e.Name == "DeviceParameter.ListValues").FirstOrDefault();
            if (listValuesElement != null)
            {
                return (listValuesElement.Elements().Where(e => e.Name == "ListValue").Select(v => new DeviceParameterListValue
                {
                    Key = v.Attribute("Key").Value,
                    Name = v.Attribute("Name").Value
                }));
            }
            else
            {
                // Parameters without a DeviceParameter.ListValues child get null rather than an
                // empty sequence.
                return null;
            }
        }

        private IEnumerable<DeviceParameterProperty> DeserializeProperties(XElement element)
        {
            // Every attribute becomes a property in document order, including Key and Value. Names
            // use XName.ToString, so a namespaced attribute's name starts with its namespace in
            // braces.
            var attributes = new List<DeviceParameterProperty>();
            foreach (var item in element.Attributes())
            {
                attributes.Add(new DeviceParameterProperty
                {
                    Name = item.Name.ToString(),
                    Value = item.Value
                });
            }
            return attributes;
        }

        private IEnumerable<DeviceParameterTrigger> DeserializeTriggers(XElement element)
        {
            return null;
        }
    }
}
