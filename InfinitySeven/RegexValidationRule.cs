namespace InfinitySeven
{
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Windows.Controls;
    using System.Threading;

    /// <summary>
    /// Class RegexValidationRule.
    /// </summary>
    public class RegexValidationRule : ValidationRule
    {
        /// <summary>
        /// The regex pattern.
        /// </summary>
        string pattern;

        /// <summary>
        /// The RegEx.
        /// </summary>
        Regex regex;

        #region Public Properties

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the pattern.
        /// </summary>
        /// <value>The pattern.</value>
        public string Pattern
        {
            get
            {
                return this.pattern;
            }

            set
            {
                this.pattern = value;
                // The regex is rebuilt on every set, so Pattern must be set before Validate runs.
                // An invalid pattern throws here rather than during validation.
                this.regex = new Regex(this.pattern, RegexOptions.IgnoreCase);
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="cultureInfo">The culture to use in this rule.</param>
        /// <returns>A <see cref="T:System.Windows.Controls.ValidationResult" /> object.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A null value always fails. Match succeeds on a match anywhere in the text unless the
            // pattern is anchored, and letter case is ignored.
            if (value == null || !this.regex.Match(value.ToString()).Success)
            {
                // ErrorMessage is first treated as a resource key in the current UI culture.
                string errorMessageFromResource = Properties.Resources.ResourceManager.GetString(this.ErrorMessage, Thread.CurrentThread.CurrentUICulture);
                // When no resource text exists for that key, ErrorMessage itself is shown.
                string errorMessagePass         = string.IsNullOrEmpty(errorMessageFromResource) ? this.ErrorMessage : errorMessageFromResource;
                return new ValidationResult(false, errorMessagePass);
            }

            return new ValidationResult(true, null);
        }

        #endregion Public Methods
    }
}
