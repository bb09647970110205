/*
 * Custom formatter that appends a singular or plural word to a number, choosing the word from the
 * value when used through string.Format with this provider.
 */
using System;

namespace QuizApp.Extensions
{
    public class PluralFormatProvider : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type formatType) => this;

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(format))
                {
                    var parts = format.Split(';');
                    if (parts.Length > 1)
                    {
                        var val = Convert.ToDouble(arg);
                        // The last part is used when the value exceeds 1 and the one before it
                        // otherwise, so 0 and 1 both take the singular; "N0;item;items" with 2
                        // gives "2 items".
                        var index = (val > 1) ? (parts.Length - 1) : (parts.Length - 2);
                        if (parts.Length > 2)
                        {
                            return string.Format("{0:" + parts[0] + "}", val) + " " + parts[index];
                        }
                        else
                        {
                            return val.ToString() + " " + parts[index];                            
                        }

                    }
                    else
                    {
                        return string.Format("{0:" + format + "}", arg);
                    }
                }
                return arg.ToString();
            }
            catch
            {
                // Any failure is rethrown as a FormatException carrying the argument's text.
                throw new FormatException(arg.ToString());
            }
        }
    }
}
