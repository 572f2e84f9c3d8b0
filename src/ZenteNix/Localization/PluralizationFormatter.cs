using System;
using System.Globalization;

namespace ZenteNix.Localization
{
    /// <summary>
    /// Format provider for localized texts. A format item whose format holds '|' picks a plural
    /// form by the number: "{0:card|cards}" gives "card" for 1 and "cards" otherwise, and
    /// "{0:none|one|many}" gives the first form for 0, the second for 1, the third otherwise.
    /// Other items format as usual in the current localization culture.
    /// </summary>
    public class PluralizationFormatter : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (format != null && format.IndexOf('|') >= 0)
            {
                return SelectForm(format.Split('|'), arg);
            }
            IFormattable formattable = arg as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(format, CultureInfo.GetCultureInfo(LocalizationManager.Instance.CurrentCultureCode));
            }
            return arg != null ? arg.ToString() : string.Empty;
        }

        private static string SelectForm(string[] forms, object arg)
        {
            decimal count;
            if (!decimal.TryParse(Convert.ToString(arg, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out count))
            {
                return forms[forms.Length - 1];
            }
            count = Math.Abs(count);
            if (forms.Length >= 3)
            {
                return count == 0 ? forms[0] : (count == 1 ? forms[1] : forms[2]);
            }
            return count == 1 ? forms[0] : forms[1];
        }
    }
}
