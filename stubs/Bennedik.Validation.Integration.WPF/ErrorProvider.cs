// Stand-in for the WPF ErrorProvider of the validation block integration: a panel around a form that
// validates the properties its controls are bound to with the validator attributes on them, marks the
// controls in error and reports the fields and messages.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Practices.EnterpriseLibrary.Validation;

#if WPFA
namespace Bennedik.Validation.Integration.WPFa
#else
namespace Bennedik.Validation.Integration.WPF
#endif
{
    public class ErrorProvider : Decorator
    {
        private readonly EnterpriseValidationRule _rule = new EnterpriseValidationRule();
        private readonly List<BindingExpression> _bindings = new List<BindingExpression>();
        private readonly List<INotifyPropertyChanged> _sources = new List<INotifyPropertyChanged>();
        private FrameworkElement _firstInvalidElement;

        public ErrorProvider()
        {
            FieldsWithErrors = new Dictionary<string, object>();
            ErrorMessages = new List<string>();
            Loaded += ErrorProviderLoaded;
        }

        /// <summary>Fields (binding paths) found in error by the last Validate, with the object each belongs to.</summary>
        public Dictionary<string, object> FieldsWithErrors { get; private set; }

        /// <summary>One message per field in error found by the last Validate.</summary>
        public List<string> ErrorMessages { get; private set; }

        /// <summary>
        /// Collects the bindings of the controls inside the provider (call it again once controls were
        /// added) and re-checks a bound field whenever its object reports the property changed.
        /// </summary>
        public void ErrorProviderLoaded(object sender, RoutedEventArgs e)
        {
            foreach (INotifyPropertyChanged source in _sources)
            {
                source.PropertyChanged -= SourcePropertyChanged;
            }
            _sources.Clear();
            _bindings.Clear();

            CollectBindings(this, new HashSet<DependencyObject>());

            foreach (BindingExpression expression in _bindings)
            {
                INotifyPropertyChanged source = expression.ResolvedSource as INotifyPropertyChanged;
                if (source != null && !_sources.Contains(source))
                {
                    source.PropertyChanged += SourcePropertyChanged;
                    _sources.Add(source);
                }
            }
        }

        /// <summary>
        /// Checks every bound field: a field whose control already holds an error of its own binding
        /// (e.g. text that could not be converted) keeps it; the others are validated with the validator
        /// attributes of their property and marked or cleared. Returns true when no field is in error.
        /// </summary>
        public bool Validate()
        {
            FieldsWithErrors.Clear();
            ErrorMessages.Clear();
            _firstInvalidElement = null;

            foreach (BindingExpression expression in _bindings)
            {
                string message = CheckBinding(expression);
                if (message == null)
                {
                    continue;
                }

                string path = expression.ResolvedSourcePropertyName ?? expression.ParentBinding.Path.Path;
                if (!FieldsWithErrors.ContainsKey(path))
                {
                    FieldsWithErrors.Add(path, expression.ResolvedSource ?? expression.DataItem);
                    ErrorMessages.Add(message);
                }
                if (_firstInvalidElement == null)
                {
                    _firstInvalidElement = expression.Target as FrameworkElement;
                }
            }
            return FieldsWithErrors.Count == 0;
        }

        /// <summary>The first control found in error by the last Validate.</summary>
        public FrameworkElement GetFirstInvalidElement()
        {
            return _firstInvalidElement;
        }

        /// <summary>Marks or clears the validator error of one binding; returns the field's error message, or null.</summary>
        private string CheckBinding(BindingExpression expression)
        {
            ValidationError ownError = expression.ValidationErrors == null
                ? null
                : expression.ValidationErrors.FirstOrDefault(error => error.RuleInError != _rule);
            if (ownError != null)
            {
                return Convert.ToString(ownError.ErrorContent, CultureInfo.CurrentCulture);
            }

            System.Windows.Controls.ValidationResult result = _rule.Validate(expression, CultureInfo.CurrentCulture);
            if (result.IsValid)
            {
                System.Windows.Controls.Validation.ClearInvalid(expression);
                return null;
            }
            System.Windows.Controls.Validation.MarkInvalid(expression, new ValidationError(_rule, expression, result.ErrorContent, null));
            return (string)result.ErrorContent;
        }

        private void SourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (BindingExpression expression in _bindings)
            {
                if (expression.ResolvedSource == sender
                    && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == expression.ResolvedSourcePropertyName))
                {
                    CheckBinding(expression);
                }
            }
        }

        /// <summary>Gathers the binding expressions set on the element and on everything below it.</summary>
        private void CollectBindings(DependencyObject element, HashSet<DependencyObject> visited)
        {
            if (!visited.Add(element))
            {
                return;
            }

            LocalValueEnumerator values = element.GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                BindingExpression expression = BindingOperations.GetBindingExpression(element, values.Current.Property);
                if (expression != null)
                {
                    _bindings.Add(expression);
                }
            }

            if (element is Visual)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                {
                    CollectBindings(VisualTreeHelper.GetChild(element, i), visited);
                }
            }
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                DependencyObject dependencyChild = child as DependencyObject;
                if (dependencyChild != null)
                {
                    CollectBindings(dependencyChild, visited);
                }
            }
        }
    }
}
