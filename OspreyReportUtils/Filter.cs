/*
 * Holds one serializable filter as four public strings: type, name, label and value.
 */
using System;

namespace OspreyReportUtils
{
    [Serializable]
    public class Filter
    {
        public string FilterType;
        public string Name;
        public string Label;
        public string Value;
    }
}
