// Stand-in for DevExpress.XtraReports.UI.XtraReport and its bands (DevExpress is served by no
// registry): a report whose layout is XML written through XRSerializer, copied through that layout,
// and whose document creation raises the parameter-request and BeforePrint events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DevExpress.XtraReports.Extensions;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.Serialization;

namespace DevExpress.XtraReports.UI
{
    public abstract class Band : Component
    {
        /// <summary>
        /// Only subreports can sit on a band in this stub, while a DevExpress band's Controls holds
        /// any XRControl, such as labels and tables.
        /// </summary>
        readonly List<XRSubreport> controls = new List<XRSubreport>();

        public float HeightF { get; set; }

        /// <summary>The subreports placed on the band.</summary>
        public List<XRSubreport> Controls
        {
            get { return controls; }
        }

        public int Height
        {
            get { return (int)Math.Round(HeightF); }
            set { HeightF = value; }
        }
    }

    /// <summary>A report shown inside another; RootReport is the report whose band holds it.</summary>
    public class XRSubreport : Component
    {
        public XtraReport RootReport { get; set; }
        public string ReportSourceUrl { get; set; }
    }

    public class DetailBand : Band {}
    public class TopMarginBand : Band {}
    public class BottomMarginBand : Band {}

    public class BandCollection : Collection<Band>
    {
        public void AddRange(Band[] bands)
        {
            foreach (Band band in bands)
                Add(band);
        }
    }

    public class XtraReport : Component
    {
        readonly BandCollection bands = new BandCollection();
        readonly ParameterCollection parameters = new ParameterCollection();
        readonly Dictionary<string, string> extensions = new Dictionary<string, string>();

        public BandCollection Bands
        {
            get { return bands; }
        }

        public ParameterCollection Parameters
        {
            get { return parameters; }
        }

        /// <summary>Named string values kept with the layout.</summary>
        public Dictionary<string, string> Extensions
        {
            get { return extensions; }
        }

        public string DisplayName { get; set; }

        public event PrintEventHandler BeforePrint;

        #region Layout
        /// <summary>
        /// The XML uses this stub's own schema and holds only the display name, band types and
        /// heights, subreport URLs, parameters, extensions and what SerializeProperties writes,
        /// whereas DevExpress saves the layout of every control and its properties.
        /// </summary>
        public void SaveLayout(Stream stream)
        {
            XElement root = new XElement("XtraReport", new XAttribute("Type", GetType().FullName));
            if (DisplayName != null)
                root.SetAttributeValue("DisplayName", DisplayName);
            root.Add(new XElement("Bands", bands.Select(band => new XElement("Band",
                new XAttribute("Type", band.GetType().FullName),
                new XAttribute("HeightF", band.HeightF.ToString(CultureInfo.InvariantCulture)),
                band.Controls.Select(subreport => new XElement("Subreport", new XAttribute("ReportSourceUrl", subreport.ReportSourceUrl ?? "")))))));
            root.Add(new XElement("Parameters", parameters.Select(parameter => new XElement("Parameter",
                new XAttribute("Name", parameter.Name ?? ""),
                new XAttribute("Type", parameter.Type.AssemblyQualifiedName),
                parameter.Value == null ? null : new XAttribute("Value", SerializeParameterValue(parameter))))));
            root.Add(new XElement("Extensions", extensions.Select(pair => new XElement("Extension",
                new XAttribute("Key", pair.Key), new XAttribute("Value", pair.Value)))));
            XElement properties = new XElement("Properties");
            SerializeProperties(new XRSerializer(properties));
            root.Add(properties);
            root.Save(stream);
        }

        public void LoadLayout(Stream stream)
        {
            XElement root = XElement.Load(stream);
            DisplayName = (string)root.Attribute("DisplayName");
            bands.Clear();
            foreach (XElement element in root.Element("Bands").Elements())
            {
                Band band = (Band)Activator.CreateInstance(typeof(Band).Assembly.GetType((string)element.Attribute("Type")));
                band.HeightF = float.Parse((string)element.Attribute("HeightF"), CultureInfo.InvariantCulture);
                foreach (XElement subreport in element.Elements("Subreport"))
                    band.Controls.Add(new XRSubreport { RootReport = this, ReportSourceUrl = (string)subreport.Attribute("ReportSourceUrl") });
                bands.Add(band);
            }
            extensions.Clear();
            foreach (XElement element in root.Element("Extensions").Elements())
                extensions[(string)element.Attribute("Key")] = (string)element.Attribute("Value");
            parameters.Clear();
            foreach (XElement element in root.Element("Parameters").Elements())
            {
                Parameter parameter = new Parameter { Name = (string)element.Attribute("Name"), Type = Type.GetType((string)element.Attribute("Type"), true) };
                XAttribute value = element.Attribute("Value");
                parameter.Value = value == null ? null : DeserializeParameterValue(value.Value, parameter.Type);
                parameters.Add(parameter);
            }
            DeserializeProperties(new XRSerializer(root.Element("Properties")));
        }

        /// <summary>A value of a type that the associated design extension serializes goes through it.</summary>
        string SerializeParameterValue(Parameter parameter)
        {
            ReportDesignExtension extension = ReportDesignExtension.GetExtension(this);
            if (extension != null && extension.Serializes(parameter.Type))
                return extension.Serialize(parameter.Value, this);
            return TypeDescriptor.GetConverter(parameter.Type).ConvertToInvariantString(parameter.Value);
        }

        object DeserializeParameterValue(string value, Type type)
        {
            ReportDesignExtension extension = ReportDesignExtension.GetExtension(this);
            if (extension != null && extension.Serializes(type))
                return extension.Deserialize(value, type, this);
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
        }

        protected virtual void SerializeProperties(XRSerializer serializer)
        {
        }

        protected virtual void DeserializeProperties(XRSerializer serializer)
        {
        }
        #endregion

        #region Copy
        /// <summary>Copies this report through CreateClone.</summary>
        public XtraReport Clone()
        {
            return CreateClone();
        }

        /// <summary>Saves the layout and loads it into a new report of this report's own type.</summary>
        protected virtual XtraReport CreateClone()
        {
            XtraReport copy = (XtraReport)Activator.CreateInstance(GetType());
            using (MemoryStream stream = new MemoryStream())
            {
                SaveLayout(stream);
                stream.Position = 0;
                copy.LoadLayout(stream);
            }
            return copy;
        }
        #endregion

        #region Document
        /// <summary>
        /// Raises the events a preview raises: the parameter request (before show, then submit) when
        /// the report has parameters, then BeforePrint.
        /// </summary>
        public void CreateDocument()
        {
            // No pages are built here, and the method only raises events. The parameter events
            // come from CreateDocument itself whenever any parameter exists, while DevExpress
            // raises them from a preview that shows its parameter panel.
            if (parameters.Count > 0)
            {
                RequestParameters();
                SubmitParameters();
            }
            else
                OnBeforePrint(new PrintEventArgs());
        }

        /// <summary>The preview asks for the parameters' values.</summary>
        internal void RequestParameters()
        {
            OnParametersRequestBeforeShow(new ParametersRequestEventArgs(parameters.ToArray()));
        }

        /// <summary>A value typed into the preview's parameter box.</summary>
        internal void ChangeParameter(Parameter parameter, object value)
        {
            parameter.Value = value;
            OnParametersRequestValueChanged(new ParametersRequestValueChangedEventArgs(parameter));
        }

        /// <summary>The preview's Submit: the values are taken and the document is printed.</summary>
        internal void SubmitParameters()
        {
            OnParametersRequestSubmit(new ParametersRequestEventArgs(parameters.ToArray()));
            OnBeforePrint(new PrintEventArgs());
        }

        protected virtual void OnParametersRequestBeforeShow(ParametersRequestEventArgs e)
        {
        }

        protected virtual void OnParametersRequestSubmit(ParametersRequestEventArgs e)
        {
        }

        protected virtual void OnParametersRequestValueChanged(ParametersRequestValueChangedEventArgs e)
        {
        }

        protected virtual void OnBeforePrint(PrintEventArgs e)
        {
            // Only the report's own BeforePrint is raised, whereas DevExpress also raises
            // BeforePrint for each band and control as it builds the document.
            BeforePrint?.Invoke(this, e);
        }
        #endregion
    }
}
