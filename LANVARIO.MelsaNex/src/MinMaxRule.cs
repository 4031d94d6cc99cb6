/*
 * WPF validation rules for text input: MinMaxRule checks that an integer lies within configurable
 * bounds, and BrushPatternRule accepts only listed brush pattern numbers; both report failures
 * with localized messages.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

using TeltaTro;



namespace LANVARIO.MelsaNex
{
    public class MinMaxRule : ValidationRule
    {
        #region Class Members

        /// <summary>
        /// Defaults to the full int range, which Validate treats as "bound not set" when choosing
        /// the message.
        /// </summary>
        private int _min = Int32.MinValue;
        private int _max = Int32.MaxValue;

        #endregion

        #region Properties

        public int Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public int Max
        {
            get { return _max; }
            set { _max = value; }
        }

        #endregion

        #region ValidationRule Members

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Empty text is left as 0 and then checked like any other number.
            int newValue = 0;

            try
            {
                // The cast and parse sit inside the try, so a non-string, null or non-numeric
                // value fails validation with the exception's message.
                if (((string)value).Length > 0)
                {
                    newValue = Int32.Parse((String)value);
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, e.Message);
            }
            // Only Max set: for Max 60, input 75 fails with the "less than max" message.
            if (Min == Int32.MinValue && newValue > Max)
            {
                return new ValidationResult(false,
                    string.Format(ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.Options.LessThanMax"), Max));
            }
            // Only Min set, reporting the "greater than min" message.
            if (Max == Int32.MaxValue && newValue < Min)
            {
                return new ValidationResult(false,
                    string.Format(ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.Options.GreaterThanMin"), Min));
            }
            // Both bounds set, e.g. Min 1, Max 10, input 0 gets the range message.
            if (newValue < Min || newValue > Max)
            {
                return new ValidationResult(false,
                    string.Format(ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.Options.BetweenRange"), Min, Max));
            }
            return new ValidationResult(true, null);
        }

        #endregion
    }

    public class BrushPatternRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // As in MinMaxRule, empty text becomes 0, which the pattern check below rejects.
            int newValue = 0;

            try
            {
                if (((string)value).Length > 0)
                {
                    newValue = Int32.Parse((String)value);
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, e.Message);
            }
            // Accepted brush styles are 1-8 and 12-175.
            if ((newValue < 1) || (newValue >= 9 && newValue < 12) || (newValue > 175))
            {
                return new ValidationResult(false,
                    ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.Options.InvalidPattern"));
            }
            return new ValidationResult(true, null);
        }
    }
}
