/*
 * Keeps a configuration's Parameter child elements in the base element's "Parameters" collection
 * and wraps that untyped store in typed members. Each member passes that same collection name to
 * the base create, get, add, remove or clear call, and results are cast to Parameter. Lookups run
 * by element key, by numeric id turned into a key, or by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.Domain.Config
{
    [Serializable]
    public class Config : GLElement
    {
        public Config(int id)
            : base(GL.Model.ConfigType, id)
        {
        }

        public Config(IDomainWorld world)
            : base(world, GL.Model.ConfigType)
        {
        }

        public IEnumerable<Parameter> Parameters
        {
            get { foreach (IElement element in GetElements("Parameters")) yield return (Parameter)element; }
        }

        public Parameter CreateParameter()
        {
            return (Parameter)CreateElement("Parameters");
        }

        public Parameter GetLastParameter()
        {
            // Stays null when there are no parameters; otherwise the last one enumerated wins.
            Parameter lastParameter = null;
            foreach (Parameter parameter in Parameters)
                lastParameter = parameter;
            return lastParameter;
        }

        public bool RemoveParameter(Parameter parameter)
        {
            return RemoveElement("Parameters", parameter);
        }

        public Parameter GetParameterByName(string parameterName)
        {
            const string VECTOR = "[i]";
            // Also accepts the name with "[i]" appended, so "Speed" finds "Speed" or "Speed[i]",
            // whichever comes first.
            var vectorParameterName = parameterName + VECTOR;

            return Parameters.FirstOrDefault(parameter => parameter.Name == parameterName || parameter.Name == vectorParameterName);
        }

        public Parameter GetParameter(int id)
        {
            // Id 7 becomes the key "Parameter:7".
            return (Parameter)GetElement("Parameters", string.Format("{0}:{1}", "Parameter", id));
        }

        public Parameter GetParameter(string key)
        {
            return (Parameter)GetElement("Parameters", key);
        }

        public void AddParameter(Parameter parameter)
        {
            AddElement("Parameters", parameter);
        }

        public void ClearParameters()
        {
            ClearElements("Parameters");
        }
    }
}
