/*
 * Checks the Validation helper's e-mail and password rules through the status and message each
 * returns: each bad address must give ERROR with its rule's text, and passwords are tried for
 * length, character classes, refused characters and retype match before one that passes.
 */
using BelsaBex.Helpers;
using BelsaBex.TransferModels;
using Xunit;

namespace BelsaBex.Tests
{
    // The registration form's rules (Register.xaml.cs checks e-mail, names and passwords with these).
    public class ValidationTests
    {
        [Theory]
        [InlineData("", "Email is required")]
        [InlineData("no-at.example", "Email must include '@'")]
        [InlineData("@x.com", "Email cannot start with '@'")]
        [InlineData("a@example", "Email must have '.' somewhere after '@'")]
        [InlineData("a@.com", "Email cannot have '.' right after '@'")]
        [InlineData("a@example.", "Email cannot end with '.'")]
        public void BadEmailIsRefusedWithItsMessage(string email, string message)
        {
            var result = Validation.ValidateEmail(email);
            Assert.Equal(WSResultStatus.ERROR, result.status);
            Assert.Equal(message, result.data);
        }

        [Fact]
        public void PasswordNeedsEveryCharacterClassAndAMatchingRetype()
        {
            Assert.Equal(WSResultStatus.SUCCESS, Validation.ValidateEmail("sparky@example.co.uk").status);
            // Has every character class but only four characters, so length is what fails.
            Assert.Equal("Password must be at least 8 characters long.", Validation.ValidatePassword("Ab1!", "Ab1!").data);
            // Long enough, but with no capital or symbol; only the message's opening is fixed.
            Assert.StartsWith("Password must contain at least:", (string)Validation.ValidatePassword("abcdefgh1", "abcdefgh1").data);
            // The tilde is named in the refusal.
            Assert.Contains("Invalid characters: ~", (string)Validation.ValidatePassword("abc~defg", "abc~defg").data);
            // Both are strong and differ only in their last character.
            Assert.Equal("Password & Re-Type Password do not match", Validation.ValidatePassword("Secret1!x", "Secret1!y").data);
            Assert.Equal(WSResultStatus.SUCCESS, Validation.ValidatePassword("Secret1!x", "Secret1!x").status);
        }
    }
}
