/*
 * Checks how CredentialsDialogShower keeps the texts of its credentials prompt within 100
 * characters, and what ShowDialog gives back when the prompt cannot be shown.
 */
using System;
using ActivationLauncher;
using Xunit;

namespace Tests.ActivationLauncher
{
    public class CredentialsDialogShowerTests
    {
        [Fact]
        public void MessageIsCutToHundredCharactersRealmFirstThenServer()
        {
            var shower = new CredentialsDialogShower();
            string fixedText = new string('x', 40);
            string server = new string('s', 30);

            // With 40 fixed characters and a 30-character server, 30 characters of the limit are
            // left, so the 50-character realm is cut to 30.
            Assert.Equal(fixedText + server + new string('r', 30),
                shower.FormatMessage(fixedText + "{0}{1}", server, new string('r', 50)));
            // An 80-character server leaves no room for the realm, which becomes empty, and the
            // server itself is cut to 60 to reach 100.
            Assert.Equal(fixedText + new string('s', 60) + "",
                shower.FormatMessage(fixedText + "{0}{1}", new string('s', 80), "realm"));
            Assert.Equal(new string('t', 100), shower.CheckTarget(new string('t', 120)));
            Assert.Equal(string.Empty, shower.CheckCaption(null));
            // A format text that is already over 100 characters is refused with an
            // ArgumentException rather than cut.
            Assert.Throws<ArgumentException>(() => shower.FormatMessage(new string('x', 101) + "{0}", "server"));
        }

        [Fact]
        public void PromptThatCannotBeShownGivesNoAnswerAndNoPassword()
        {
            // credui.dll exists only on Windows: the prompt fails, which the shower logs.
            string userName = "user";
            string password;

            bool? result = new CredentialsDialogShower().ShowDialog("proxy:8080", "Proxy", "message", ref userName, out password);

            // A failed prompt yields null rather than true or false, leaves the password null and
            // returns the user name as it was passed.
            Assert.Null(result);
            Assert.Null(password);
            Assert.Equal("user", userName);
        }
    }
}
