// Stand-in for DevExpress.XtraReports.Serialization (DevExpress is served by no registry): the
// named-value serializer that reports and IXRSerializable objects write their layout through.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Linq;

namespace DevExpress.XtraReports.Serialization
{
    public interface IXRSerializable
    {
        void SerializeProperties(XRSerializer serializer);
        void DeserializeProperties(XRSerializer serializer);
        /// <summary>
        /// This stub's XRSerializer never reads SerializableObjects, so objects listed there are
        /// neither written nor read, whereas DevExpress serializes them along with their owner.
        /// </summary>
        IList SerializableObjects { get; }
    }

    /// <summary>Writes and reads named values as attributes and nested elements of one XML element.</summary>
    public class XRSerializer
    {
        readonly XElement element;

        public XRSerializer(XElement element)
        {
            this.element = element;
        }

        public void SerializeString(string name, string value)
        {
            element.SetAttributeValue(name, value);
        }

        public string DeserializeString(string name, string defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? defaultValue : attribute.Value;
        }

        public void SerializeEnum(string name, Enum value)
        {
            element.SetAttributeValue(name, value == null ? null : value.ToString());
        }

        public object DeserializeEnum(string name, Type enumType, object defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? defaultValue : Enum.Parse(enumType, attribute.Value);
        }

        /// <summary>An IXRSerializable value becomes a nested element; any other value is kept as invariant text.</summary>
        public void SerializeValue(string name, object value, Type type)
        {
            element.Elements(name).Remove();
            if (value is IXRSerializable serializable)
            {
                XElement child = new XElement(name);
                serializable.SerializeProperties(new XRSerializer(child));
                element.Add(child);
            }
            else
                element.SetAttributeValue(name, value == null ? null : TypeDescriptor.GetConverter(type).ConvertToInvariantString(value));
        }

        public object DeserializeValue(string name, Type type, object defaultValue)
        {
            XElement child = element.Element(name);
            if (child != null && typeof(IXRSerializable).IsAssignableFrom(type))
            {
                IXRSerializable value = (IXRSerializable)Activator.CreateInstance(type);
                value.DeserializeProperties(new XRSerializer(child));
                return value;
            }
            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
                return defaultValue;
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(attribute.Value);
        }
    }
}
