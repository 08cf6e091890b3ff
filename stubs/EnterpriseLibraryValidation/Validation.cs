// Stand-in for the Enterprise Library Validation Application Block (not served by any registry):
// only the members the data contracts (004) use. It validates each public property of the target
// against the validator attributes declared on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    /// <summary>
    /// One broken rule: the message template of the validator.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// The failures of one validation run; valid when there are none.
    /// </summary>
    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> _results = new List<ValidationResult>();

        public bool IsValid
        {
            get { return _results.Count == 0; }
        }

        public void AddResult(ValidationResult result)
        {
            _results.Add(result);
        }

        public IEnumerator<ValidationResult> GetEnumerator()
        {
            return _results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class Validation
    {
        /// <summary>
        /// Checks every public instance property of T on target against its validator attributes;
        /// a null target has nothing to check.
        /// </summary>
        public static ValidationResults Validate<T>(T target)
        {
            var results = new ValidationResults();
            if (target == null)
            {
                return results;
            }

            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var validators = (ValueValidatorAttribute[])property.GetCustomAttributes(typeof(ValueValidatorAttribute), true);
                if (validators.Length == 0 || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                object value = property.GetValue(target, null);
                foreach (var validator in validators)
                {
                    if (!validator.IsValid(value))
                    {
                        results.AddResult(new ValidationResult(validator.MessageTemplate));
                    }
                }
            }
            return results;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    using System.Text.RegularExpressions;

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public abstract class ValueValidatorAttribute : Attribute
    {
        public string MessageTemplate { get; set; }

        internal abstract bool IsValid(object value);
    }

    /// <summary>
    /// Valid when the value's text contains a match of the pattern; null never matches.
    /// </summary>
    public sealed class RegexValidatorAttribute : ValueValidatorAttribute
    {
        private readonly string _pattern;

        public RegexValidatorAttribute(string pattern)
        {
            _pattern = pattern;
        }

        internal override bool IsValid(object value)
        {
            return value != null && Regex.IsMatch(value.ToString(), _pattern);
        }
    }

    /// <summary>
    /// Valid when the text is no longer than the upper bound; an absent value is not checked.
    /// </summary>
    public sealed class StringLengthValidatorAttribute : ValueValidatorAttribute
    {
        private readonly int _upperBound;

        public StringLengthValidatorAttribute(int upperBound)
        {
            _upperBound = upperBound;
        }

        internal override bool IsValid(object value)
        {
            return value == null || value.ToString().Length <= _upperBound;
        }
    }

    public sealed class NotNullValidatorAttribute : ValueValidatorAttribute
    {
        internal override bool IsValid(object value)
        {
            return value != null;
        }
    }
}
