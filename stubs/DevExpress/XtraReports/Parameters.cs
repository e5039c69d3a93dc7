// Stand-in for DevExpress.XtraReports.Parameters (DevExpress is served by no registry): report
// parameters and the arguments of the parameter-request events.
using System;
using System.Collections.ObjectModel;

namespace DevExpress.XtraReports.Parameters
{
    /// <summary>
    /// Only a name, type and value here; a DevExpress parameter also has a Description and a
    /// Visible flag, among others.
    /// </summary>
    public class Parameter
    {
        public string Name { get; set; }
        public Type Type { get; set; } = typeof(string);
        public object Value { get; set; }
    }

    public class ParameterCollection : Collection<Parameter>
    {
        public Parameter this[string name]
        {
            get
            {
                foreach (Parameter parameter in this)
                    if (parameter.Name == name)
                        return parameter;
                return null;
            }
        }
    }

    public class ParametersRequestEventArgs : EventArgs
    {
        public ParametersRequestEventArgs(Parameter[] parameters)
        {
            Parameters = parameters;
        }

        public Parameter[] Parameters { get; private set; }
    }

    public class ParametersRequestValueChangedEventArgs : EventArgs
    {
        public ParametersRequestValueChangedEventArgs(Parameter changedParameter)
        {
            ChangedParameter = changedParameter;
        }

        public Parameter ChangedParameter { get; private set; }
    }
}
