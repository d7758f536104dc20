/*
 * Checks the email, name and password fields from the account forms. Each check returns a WSResult
 * that starts as ERROR with a message in data for the failed check, and becomes SUCCESS only after
 * all its checks pass.
 */
using BelsaBex.Controls;
using BelsaBex.TransferModels;
using System.Text.RegularExpressions;

namespace BelsaBex.Helpers
{
    public class Validation
    {


        public static WSResult ValidateEmail(string email)
        {
            WSResult val = new WSResult();
            val.status = WSResultStatus.ERROR;

            if (string.IsNullOrEmpty(email))
            {
                val.data = "Email is required";
                return val;
            }

            // find the @ 
            int atPos = email.IndexOf("@");
            if (atPos == -1)
            {
                val.data = "Email must include '@'";
                return val;
            }

            // @ can't be at the start
            if (atPos == 0)
            {
                val.data = "Email cannot start with '@'";
                return val;
            }

            if (atPos == email.Length - 1)
            {
                val.data = "Email cannot end with '@'";
            }

            // need to find the last .

            int dotPos = email.LastIndexOf(".");
            if (dotPos == -1)
            {
                val.data = "Email must have '.' somewhere after '@'";
                return val;
            }

            // Example: "a.b@c" has its last '.' at 1, before '@' at 3, so it fails.
            if (dotPos < atPos)
            {
                val.data = "Email must have '.' somewhere after '@'";
                return val;
            }

            // Example: in "a@.com" the last '.' is at 2, right after '@' at 1.
            if (dotPos == atPos + 1)
            {
                val.data = "Email cannot have '.' right after '@'";
                return val;
            }

            if (dotPos == email.Length - 1)
            {
                val.data = "Email cannot end with '.'";
                return val;
            }

            val.status = WSResultStatus.SUCCESS;


            return val;

        }

        /// <summary>
        /// IsNullOrEmpty is used, so names made only of spaces pass.
        /// </summary>
        public static WSResult ValidateRegister(string firstname, string lastname)
        {
            WSResult val = new WSResult();
            val.status = WSResultStatus.ERROR;

            if (string.IsNullOrEmpty(firstname))
            {
                val.data = "First name is required";
                return val;
            }

            if (string.IsNullOrEmpty(lastname))
            {
                val.data = "Last name is required";
                return val;
            }

            val.status = WSResultStatus.SUCCESS;

            return val;

        }

        /// <summary>
        /// Checks run in this order: empty, shorter than 8, character rules, match with the
        /// re-typed value, then an empty re-type.
        /// </summary>
        public static WSResult ValidatePassword(string password1, string password2)
        {
            WSResult val = new WSResult();
            val.status = WSResultStatus.ERROR;

            if (string.IsNullOrEmpty(password1))
            {
                val.data = "Password is required";
                return val;
            }

            if (password1.Length < 8)
            {
                val.data = "Password must be at least 8 characters long.";
                return val;
            }

            // The lookaheads need a lowercase letter, an uppercase letter, a digit and a listed
            // symbol; the match also needs 8 or more allowed characters starting at the beginning.
            // Example: "Abcdef1!" passes.
            Regex pwdRegex = new Regex(@"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*[$@$!%*?&£()'#><])[A-Za-z\d$@$!%*?&£()'#><]{8,}");

            if (!pwdRegex.IsMatch(password1))
            {
                val.data = "Password must contain at least:" + Environment.NewLine + "1 upper case letter, 1 lower case letter & 1 number" + Environment.NewLine + "1 symbol from the following: @ $ ! % * ? & £ ( ) ' # < >";
                // On a failed match, characters outside this set are listed. Example: "Abcdef1~"
                // builds ",~", which becomes "~" after the leading comma is removed.
                var validChars = $"1234567890abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ$@!%*?&£()'#<>";
                string invalidChars = "";

                for (int n = 0; n < password1.Length; n++)
                {
                    var chr = password1.Substring(n, 1);
                    if (!validChars.Contains(chr))
                    {
                        invalidChars = invalidChars + "," + chr;
                    }
                }

                // Each addition adds a comma and a character, so a non-empty list always has
                // length 2 or more here.
                if (invalidChars.Length > 1)
                {
                    invalidChars = invalidChars.Substring(1);
                }

                if (!string.IsNullOrEmpty(invalidChars))
                {
                    val.data =  val.data?.ToString() + Environment.NewLine + " Invalid characters: " + invalidChars;
                }

                return val;

            }

            // passwords need to be the same
            if (password1 != password2)
            {
                // Mismatch is tested before emptiness, so a filled password with an empty re-type
                // reports this message.
                val.data = "Password & Re-Type Password do not match";
                return val;
            }

            // re-type empty?
            if (string.IsNullOrEmpty(password2))
            {
                val.data = "Re-Type Password is required";
                return val;
            }

            val.status = WSResultStatus.SUCCESS;

            return val;
        }
    }
}
