/*
 * Extends a DevExpress XtraReport with a ReportMetadata property and public events raised from the
 * report's parameter-request and before-print hooks. The bool constructor can add a detail band
 * and margin bands. ReportMetadata is written and read under the key "ReportMetadata" next to the
 * base properties, so it survives saving and loading the report. Cloning copies the current event
 * subscribers onto the new report.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.Serialization;
using DevExpress.XtraReports.UI;

namespace OspreyReportUtils
{
    [Serializable]
    public class XReportOsprey : XtraReport
    {
        private DetailBand Detail;
        private TopMarginBand TopMargin;
        private BottomMarginBand BottomMargin;

        #region Constructors
        /// <summary>
        /// Creates no bands, so the band fields stay null.
        /// </summary>
        public XReportOsprey() {}
        /// <summary>
        /// Passing true adds a detail band and top and bottom margin bands, each 100 high. Passing
        /// false gives the same result as the parameterless constructor.
        /// </summary>
        public XReportOsprey(bool detailBand)
        {
            if (detailBand)
            {
                this.Detail = new DetailBand {HeightF = 100};
                this.TopMargin = new TopMarginBand { Height = 100 };
                this.BottomMargin = new BottomMarginBand { Height = 100 };
                this.Bands.AddRange(new Band[] { Detail, TopMargin, BottomMargin });
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Each event is raised only by its matching On override below, with this report as the
        /// sender.
        /// </summary>
        public event EventHandler<ParametersRequestEventArgs> ParametersRequestSubmit;
        public event EventHandler<ParametersRequestEventArgs> ParametersRequestBeforeShow;
        public event EventHandler<ParametersRequestValueChangedEventArgs> ParametersRequestValueChanged;

        public event EventHandler<PrintEventArgs> BeforePrint;
        #endregion

        #region Properties

        /// <summary>
        /// This is null until it is set or deserialized.
        /// </summary>
        ReportMetadata _reportMetadata;
        /// <summary>
        /// Content visibility makes designer serialization write the metadata object's own members
        /// rather than replace the reference.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ReportMetadata ReportMetadata
        {
            get { return _reportMetadata; }
            set { _reportMetadata = value; }
        }

        #endregion
        #region Overrides

        protected override void SerializeProperties(XRSerializer serializer)
        {
            base.SerializeProperties(serializer);
            // This key must match the one read in DeserializeProperties, or saved metadata is not
            // found on load.
            serializer.SerializeValue("ReportMetadata", _reportMetadata, typeof(ReportMetadata));
        }
        protected override void DeserializeProperties(XRSerializer serializer)
        {
            base.DeserializeProperties(serializer);
            // The as cast and the null default leave the field null when the stored value is
            // missing or is not a ReportMetadata.
            _reportMetadata = serializer.DeserializeValue("ReportMetadata", typeof(ReportMetadata), null) as ReportMetadata;
        }
        protected override XtraReport CreateClone()
        {
            // Handlers are captured before the base clone and reassigned to it, so the copy raises
            // to the same subscribers. A null capture leaves the copy with no subscribers for that
            // event.
            var parametersRequestSubmit = ParametersRequestSubmit;
            var parametersRequestBeforeShow = ParametersRequestBeforeShow;
            var parametersRequestValueChanged = ParametersRequestValueChanged;
            var beforePrint = BeforePrint;
            var report = (XReportOsprey)base.CreateClone();
            report.ParametersRequestSubmit = parametersRequestSubmit;
            report.ParametersRequestBeforeShow = parametersRequestBeforeShow;
            report.ParametersRequestValueChanged = parametersRequestValueChanged;
            report.BeforePrint = beforePrint;
            return report;
        }
        protected override void OnParametersRequestSubmit(ParametersRequestEventArgs e)
        {
            // Copying the delegate to a local means a handler that unsubscribes between the null
            // check and the call cannot cause a null invocation.
            var eh = ParametersRequestSubmit;
            if (eh != null)
                eh(this, e);
        }
        protected override void OnParametersRequestBeforeShow(ParametersRequestEventArgs e)
        {
            var eh = ParametersRequestBeforeShow;
            if (eh != null)
                eh(this, e);
        }
        protected override void OnParametersRequestValueChanged(ParametersRequestValueChangedEventArgs e)
        {
            var eh = ParametersRequestValueChanged;
            if (eh != null)
                eh(this, e);
        }

        protected override void OnBeforePrint(PrintEventArgs e)
        {
            // Base before-print handling runs first, and the public BeforePrint subscribers are
            // called after it.
            base.OnBeforePrint(e);
            var eh = BeforePrint;
            if (eh != null)
                eh(this, e);
        }
        #endregion
    }
}
