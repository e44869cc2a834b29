/*
 * Tests an email against a case-insensitive pattern: a quoted or dotted local part with no
 * leading, trailing or doubled dots, then a domain ending in a letters-only suffix.
 */
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Evdarel.Utils {
	public class Validation {
		public static bool IsValidEmail(string email) {
			string validtion = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";
			Regex regex = new Regex(validtion, RegexOptions.IgnoreCase);

			return regex.IsMatch(email);
		}
	}
}
