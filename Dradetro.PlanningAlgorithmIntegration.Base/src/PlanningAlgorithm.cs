/*
 * Declares the abstract base for planning-algorithm add-ins, plus the argument type for progress
 * notifications. Subclasses hand name, description and namespace to the Addin base, and they
 * implement Generate, Break and Clean, which all take an untyped input object. A ProgressChanged
 * event lets a subclass report progress; ProgressChangedEventArgs carries a text and an optional
 * numeric step.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Resources;
using System.Xml.Serialization;


using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.AddinFramework;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;
using Microsoft.Practices.EnterpriseLibrary.Validation;


namespace Dradetro.PlanningAlgorithmIntegration.Base
{
    public abstract class PlanningAlgorithm : Addin, IPlanningAlgorithm
    {
        
        #region private methods

        #endregion private methods

        #region contructors
        /// <summary>
        /// Chains to the four-argument constructor with isActive set to true.
        /// </summary>
        public PlanningAlgorithm(string name, string description, string addinNamespace)
            : this(name, description, addinNamespace, true)
        {
        }
        public PlanningAlgorithm(string name, string description, string addinNamespace, bool isActive)
            : base(name, description, addinNamespace, isActive)
        {
        }
        #endregion constructors

        #region public method

        #endregion public method

        #region addin methods
        

        public abstract object Generate(object input);

        public abstract void Break(object input);

        public abstract void Clean(object input);

        #endregion addin methods

        #region user interface
        

        public string AlgorithmGroupName { get; set; }

        public string AlgorithmWindowLabel { get; set; }


        #endregion user interface

        public virtual event ProgressChangedEventHandler ProgressChanged;
    }


    public class ProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// With this constructor Value stays null; only the two-argument form or the Value setter
        /// gives it a number.
        /// </summary>
        public ProgressChangedEventArgs(string progress)
        {
            _progress = progress;
        }

        /// <summary>
        /// The progress step to add; null when the receiver should use its own step.
        /// </summary>
        public ProgressChangedEventArgs(string progress, int value)
            : this(progress)
        {
            _value = value;
        }

        private string _progress;

        /// <summary>
        /// Nullable so an explicit 0 can be told apart from no value at all.
        /// </summary>
        private int? _value;

        public int? Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public string Progress
        {
            get { return _progress; }
            set { _progress = value; }
        }
    }
}
